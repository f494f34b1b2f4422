/*
 * Represents a cell reference as either one cell (Single) or a pair of corner cells (Range), with
 * value semantics so references can be compared, sorted, hashed and used as keys. Callers build
 * instances through NewSingle and NewRange, then branch on IsSingle, IsRange or Tag, or cast to
 * the nested case to read its cells. Equality, ordering and hashing all follow the same scheme:
 * first the case is compared, then the held cells, with item1 before item2 for a Range. The
 * overloads taking an IComparer or IEqualityComparer let structural comparison of enclosing
 * collections supply its own comparer, while the plain overloads use the F# generic comparers or
 * single's own Equals. Nested debug-view classes control how both cases appear in the debugger.
 */
namespace Cellz
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;

    /// <summary>
    /// Two-case union: Single holds one single cell reference, Range holds two. Subclasses exist only as the nested
    /// Single and Range, since the base constructor is internal.
    /// </summary>
    [Serializable, StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto), CompilationMapping(SourceConstructFlags.SumType), DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract class reference : IEquatable<reference>, IStructuralEquatable, IComparable<reference>, IComparable, IStructuralComparable
    {
        [DebuggerNonUserCode]
        internal reference()
        {
        }

        /// <summary>
        /// Wraps the two cells in a Range without checking or reordering them, so NewRange(a, b)
        /// and NewRange(b, a) compare unequal whenever a and b differ.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static reference NewRange(Cellz.single item1, Cellz.single item2)
        {
            return new Range(item1, item2);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
        public bool IsRange
        {
            [DebuggerNonUserCode]
            get
            {
                // The case is read by a type test on the nested class; no separate tag field is
                // stored.
                return (this is Range);
            }
        }

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static reference NewSingle(Cellz.single item)
        {
            // Single case, tag 0; the cell is stored exactly as given.
            return new Single(item);
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
        public bool IsSingle
        {
            [DebuggerNonUserCode]
            get
            {
                return (this is Single);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never), DebuggerNonUserCode]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                // Tag values match the union case numbers on NewSingle (0) and NewRange (1), and
                // CompareTo orders cases by these same numbers, so Single always sorts before
                // Range.
                if (this is Range)
                {
                    return 1;
                }
                return 0;
            }
        }
        [SpecialName, DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Formats this value with F# %A structured printing; the DebuggerDisplay attribute on
            // the class and on both cases calls this for the debugger's one-line view.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<reference, string>>(new PrintfFormat<FSharpFunc<reference, string>, Unit, string, string>("%+0.8A")).Invoke(this);
        }

        public int CompareTo(reference obj)
        {
            if (this != null)
            {
                // A null argument sorts before any reference, so a non-null this returns 1 for it.
                if (obj != null)
                {
                    int thisTag;
                    int otherTag;
                    // Each side's case is turned into its tag number (Single 0, Range 1) before
                    // anything else is compared.
                    if (this is Range)
                    {
                        thisTag = 1;
                    }
                    else
                    {
                        thisTag = 0;
                    }
                    if (obj is Range)
                    {
                        otherTag = 1;
                    }
                    else
                    {
                        otherTag = 0;
                    }
                    if (thisTag == otherTag)
                    {
                        // Equal tags mean obj has the same nested type as this, so the casts below
                        // cannot fail.
                        if (this is Single)
                        {
                            Single single = (Single) this;
                            Single single2 = (Single) obj;
                            // Single values are compared through the F# generic comparer, which
                            // calls single's structural comparison.
                            return LanguagePrimitives.GenericComparer.Compare(single.item, single2.item);
                        }
                        Range range = (Range) this;
                        Range range2 = (Range) obj;
                        // A Range is ordered by item1 first, and item2 is compared only when item1
                        // ties. So Range A1:Z9 sorts before Range B1:A1.
                        int order = LanguagePrimitives.GenericComparer.Compare(range.item1, range2.item1);
                        if (order < 0)
                        {
                            return order;
                        }
                        if (order > 0)
                        {
                            return order;
                        }
                        return LanguagePrimitives.GenericComparer.Compare(range.item2, range2.item2);
                    }
                    // Cases differ, so order falls back to the tag: every Single (tag 0) sorts
                    // before every Range (tag 1), whatever the cells they hold. For example, Single
                    // Z9 against Range A1,B2 gives 0 - 1 = -1.
                    return (thisTag - otherTag);
                }
                return 1;
            }
            // Reached only when this is null: null against null gives 0, and null sorts before a
            // non-null obj, giving -1.
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException when obj is not a reference; a null obj passes
            // through and sorts first.
            return this.CompareTo((reference) obj);
        }

        /// <summary>
        /// Same ordering as CompareTo(reference), but each pair of cell references goes through the caller's
        /// comparer, so structural comparison of containing collections can pass its own comparer
        /// down.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // comp is used only when both sides are non-null and of the same case; null handling
            // and case ordering are decided here without it, exactly as in CompareTo(reference).
            reference other = (reference) obj;
            if (this != null)
            {
                if (other != null)
                {
                    int thisTag;
                    int otherTag;
                    if (this is Range)
                    {
                        thisTag = 1;
                    }
                    else
                    {
                        thisTag = 0;
                    }
                    if (other is Range)
                    {
                        otherTag = 1;
                    }
                    else
                    {
                        otherTag = 0;
                    }
                    if (thisTag == otherTag)
                    {
                        if (this is Single)
                        {
                            Single single = (Single) this;
                            Single single2 = (Single) other;
                            // comp decides how the two cells compare, so the result can differ
                            // from CompareTo(reference) when comp is not the F# generic comparer.
                            return comp.Compare(single.item, single2.item);
                        }
                        Range range = (Range) this;
                        Range range2 = (Range) other;
                        int order = comp.Compare(range.item1, range2.item1);
                        if (order < 0)
                        {
                            return order;
                        }
                        if (order > 0)
                        {
                            return order;
                        }
                        return comp.Compare(range.item2, range2.item2);
                    }
                    // Mixed cases give -1 for a Single against a Range and 1 for a Range against a
                    // Single.
                    return (thisTag - otherTag);
                }
                return 1;
            }
            if (other != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Hashes the case and its cells together, each step computing h = -1640531527 +
        /// comp.GetHashCode(cell) + (h &lt;&lt; 6) + (h &gt;&gt; 2), in int arithmetic that wraps
        /// on overflow under the default unchecked context.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                int hash = 0;
                if (this is Single)
                {
                    Single single = (Single) this;
                    // For Single the seed is 0, so both shift terms are 0 and the result is just
                    // -1640531527 + comp.GetHashCode(item).
                    hash = 0;
                    return (-1640531527 + (comp.GetHashCode(single.item) + ((hash << 6) + (hash >> 2))));
                }
                Range range = (Range) this;
                // The Range seed is 1, giving (1 << 6) + (1 >> 2) = 64 + 0 = 64, so the first step
                // yields -1640531527 + hash(item2) + 64, which is then mixed with item1. Because
                // item2 goes in before item1, swapping the corners usually changes the hash.
                hash = 1;
                hash = (-1640531527 + (comp.GetHashCode(range.item2) + ((hash << 6) + (hash >> 2))));
                return (-1640531527 + (comp.GetHashCode(range.item1) + ((hash << 6) + (hash >> 2))));
            }
            // Only a null this reaches here; 0 pairs with Equals treating null as equal to null.
            return 0;
        }

        public sealed override int GetHashCode()
        {
            // The F# generic equality comparer is used so GetHashCode agrees with Equals(object)
            // for the same cell references.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                // obj is tested with as, so a null or non-reference obj gives false rather than an
                // exception.
                reference other = obj as reference;
                if (other != null)
                {
                    int thisTag;
                    int otherTag;
                    if (this is Range)
                    {
                        thisTag = 1;
                    }
                    else
                    {
                        thisTag = 0;
                    }
                    if (other is Range)
                    {
                        otherTag = 1;
                    }
                    else
                    {
                        otherTag = 0;
                    }
                    if (thisTag == otherTag)
                    {
                        if (this is Single)
                        {
                            Single single = (Single) this;
                            Single single2 = (Single) other;
                            // This and GetHashCode(IEqualityComparer) both route each cell through
                            // comp, so a structural collection passing one comparer to both gets
                            // matching results.
                            return comp.Equals(single.item, single2.item);
                        }
                        Range range = (Range) this;
                        Range range2 = (Range) other;
                        // Range equality needs both corners equal in order; item2 is not checked
                        // at all when item1 differs.
                        if (comp.Equals(range.item1, range2.item1))
                        {
                            return comp.Equals(range.item2, range2.item2);
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return (obj == null);
        }

        /// <summary>
        /// Returns an F# function value rather than a list: the ToAddressList closure keeps
        /// fromAddress and, when invoked with a reference, yields an FSharpList of address.
        /// </summary>
        public static FSharpFunc<reference, FSharpList<address>> toList(address fromAddress)
        {
            return new UiBindings.ReferenceFunctions.ToAddressList(fromAddress);
        }

        /// <summary>
        /// Uses single's own Equals, so references to the same cells are equal, as dictionary keys
        /// need.
        /// </summary>
        public bool Equals(reference obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int thisTag;
                    int otherTag;
                    if (this is Range)
                    {
                        thisTag = 1;
                    }
                    else
                    {
                        thisTag = 0;
                    }
                    if (obj is Range)
                    {
                        otherTag = 1;
                    }
                    else
                    {
                        otherTag = 0;
                    }
                    // A Single never equals a Range, even when both of the Range's corners are the
                    // same cell as the Single's, because differing tags return false before any
                    // cell is looked at.
                    if (thisTag == otherTag)
                    {
                        if (this is Single)
                        {
                            Single single = (Single) this;
                            Single single2 = (Single) obj;
                            return single.item.Equals(single2.item);
                        }
                        Range range = (Range) this;
                        Range range2 = (Range) obj;
                        // Corners are matched position by position, never crosswise, so a Range
                        // and its swapped form are unequal unless the two corners are equal.
                        return (range.item1.Equals(range2.item1) && range.item2.Equals(range2.item2));
                    }
                    return false;
                }
                return false;
            }
            return (obj == null);
        }

        public sealed override bool Equals(object obj)
        {
            // A null or non-reference obj yields false here; only a typed reference reaches
            // Equals(reference).
            reference other = obj as reference;
            if (other != null)
            {
                return this.Equals(other);
            }
            return false;
        }

        /// <summary>
        /// Cell case: one single cell reference. Instances are made only through NewSingle, since the constructor
        /// is internal.
        /// </summary>
        [Serializable, SpecialName, DebuggerTypeProxy(typeof(reference.SingleDebugView)), DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Single : reference
        {
            /// <summary>
            /// Readonly and assigned only in the constructor, so the field is never reassigned
            /// after NewSingle; it is hidden from the debugger in favour of Item.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Cellz.single item;

            [DebuggerNonUserCode]
            internal Single(Cellz.single item) : base()
            {
                this.item = item;
            }

            /// <summary>
            /// Only Single has Item, so callers check IsSingle or Tag, or cast, before reading it.
            /// </summary>
            [DebuggerNonUserCode, CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public Cellz.single Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }

        /// <summary>
        /// Span case: two corner cells kept in the order given to NewRange. Nothing here requires item1
        /// to be no greater than item2.
        /// </summary>
        [Serializable, SpecialName, DebuggerTypeProxy(typeof(reference.RangeDebugView)), DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Range : reference
        {
            /// <summary>
            /// Both corners are readonly and assigned only in the constructor; the debugger shows
            /// them through Item1 and Item2 instead.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Cellz.single item1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly Cellz.single item2;

            [DebuggerNonUserCode]
            internal Range(Cellz.single item1, Cellz.single item2) : base()
            {
                this.item1 = item1;
                this.item2 = item2;
            }

            /// <summary>
            /// Returns the first corner as passed to NewRange, not necessarily the smaller one.
            /// </summary>
            [DebuggerNonUserCode, CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public Cellz.single Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item1;
                }
            }

            [DebuggerNonUserCode, CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            public Cellz.single Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item2;
                }
            }
        }

        /// <summary>
        /// Debugger proxy named by DebuggerTypeProxy on Single; when the value is expanded, the
        /// debugger shows this class's Item property in place of the raw field.
        /// </summary>
        [SpecialName]
        internal class SingleDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal reference.Single _obj;

            [DebuggerNonUserCode]
            public SingleDebugView(reference.Single obj)
            {
                this._obj = obj;
            }

            [DebuggerNonUserCode, CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public Cellz.single Item
            {
                [DebuggerNonUserCode]
                get
                {
                    // Reads the internal field directly, which works because both classes are
                    // nested in reference.
                    return this._obj.item;
                }
            }
        }

        /// <summary>
        /// Debugger proxy named by DebuggerTypeProxy on Range; it exposes the two corners as Item1
        /// and Item2 when the value is expanded.
        /// </summary>
        [SpecialName]
        internal class RangeDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal reference.Range _obj;

            [DebuggerNonUserCode]
            public RangeDebugView(reference.Range obj)
            {
                this._obj = obj;
            }

            [DebuggerNonUserCode, CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public Cellz.single Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    // Like the Single view, reads the internal corner fields directly rather than
                    // through Range's public properties.
                    return this._obj.item1;
                }
            }

            [DebuggerNonUserCode, CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            public Cellz.single Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item2;
                }
            }
        }
    }
}
