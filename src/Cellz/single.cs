/*
 * Represents one cell reference that is either Absolute, holding a fixed address, or Relative,
 * holding a row index and a column index that are added to an origin cell. It is marked as an F#
 * union type, with Tag 0 for Absolute and 1 for Relative, and instances come only from NewAbsolute
 * and NewRelative because every constructor is internal. Equality, hashing and ordering check the
 * case first and then the case's fields, so references of different cases are never equal and
 * Absolute always sorts before Relative. toAddress resolves either case to a concrete address
 * against an origin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;

namespace Cellz
{
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class single : IEquatable<single>, System.IComparable, System.IComparable<single>, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// Internal, so cases can be added only inside this assembly; every method below treats any
        /// instance that is not Relative as Absolute and casts it that way.
        /// </summary>
        [DebuggerNonUserCode]
        internal single() {  }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsRelative
        {
            [DebuggerNonUserCode]
            get
            {
                return this is single.Relative;
            }
        }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsAbsolute
        {
            [DebuggerNonUserCode]
            get
            {
                return this is single.Absolute;
            }
        }
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                // Any instance that is not Relative reports 0, the Absolute tag; CompareTo and
                // both Equals overloads use these numbers to order and separate the cases.
                return (this is single.Relative) ? (1) : (0);
            }
        }
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Formats the value with the F# structured %A printer, which backs the DebuggerDisplay
            // attributes on this type and its cases.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<single, string>>(new PrintfFormat<FSharpFunc<single, string>, Unit, string, string>("%+0.8A")).Invoke(this);
        }
        /// <summary>
        /// Row index comes first and column index second, the reverse of the column-then-row order
        /// that address.NewAddress takes in toAddress.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        public static single NewRelative(Cellz.rowIndex item1, Cellz.colIndex item2)
        {
            return new single.Relative(item1, item2);
        }
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static single NewAbsolute(address item)
        {
            return new single.Absolute(item);
        }
        public int CompareTo(single obj)
        {
            return CompareTo(obj, LanguagePrimitives.GenericComparer);
        }
        public int CompareTo(object obj)
        {
            return CompareTo((single)obj);
        }
        public int CompareTo(object obj, IComparer comp)
        {
            // A non-null object that is not a single makes this cast throw InvalidCastException,
            // while null passes the cast and sorts before any instance.
            single other = (single)obj;
            if (other == null)
            {
                return 1;
            }
            int thisTag = this.Tag;
            int otherTag = other.Tag;
            if (thisTag != otherTag)
            {
                // Absolute is 0 and Relative is 1, so comparing an absolute with a relative
                // reference gives 0 - 1 = -1 and the absolute one orders first.
                return thisTag - otherTag;
            }
            if (this is single.Absolute)
            {
                address thisAddress = ((single.Absolute)this).item;
                address otherAddress = ((single.Absolute)other).item;
                return thisAddress.CompareTo(otherAddress, comp);
            }
            single.Relative thisRelative = (single.Relative)this;
            single.Relative otherRelative = (single.Relative)other;
            // Relative references order by row index first and fall back to column index only when
            // the rows tie.
            int rowOrder = thisRelative.item1.CompareTo(otherRelative.item1, comp);
            if (rowOrder != 0)
            {
                return rowOrder;
            }
            return thisRelative.item2.CompareTo(otherRelative.item2, comp);
        }
        public int GetHashCode(IEqualityComparer comp)
        {
            const int goldenRatio = -1640531527;
            int hash;
            if (this is single.Absolute)
            {
                single.Absolute absolute = (single.Absolute)this;
                hash = 0;
                // With hash starting at 0 the shift term is (0 << 6) + (0 >> 2) = 0, so an
                // absolute reference hashes to goldenRatio plus its address hash.
                hash = goldenRatio + (absolute.item.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            single.Relative relative = (single.Relative)this;
            // Seeding with 1 instead of 0 makes the first step add (1 << 6) + (1 >> 2) = 64 + 0 =
            // 64, which sets the relative formula apart from the absolute one.
            hash = 1;
            // Column is mixed before row, and each step folds the previous hash in through the
            // shifts, so swapping the row and column values can change the hash.
            hash = goldenRatio + (relative.item2.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = goldenRatio + (relative.item1.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }
        public bool Equals(object obj, IEqualityComparer comp)
        {
            // Unlike CompareTo, null or an object of another type yields false instead of
            // throwing.
            single other = obj as single;
            if (other == null)
            {
                return false;
            }
            if (this.Tag != other.Tag)
            {
                return false;
            }
            if (this is single.Absolute)
            {
                address thisAddress = ((single.Absolute)this).item;
                address otherAddress = ((single.Absolute)other).item;
                return thisAddress.Equals(otherAddress, comp);
            }
            single.Relative thisRelative = (single.Relative)this;
            single.Relative otherRelative = (single.Relative)other;
            return thisRelative.item1.Equals(otherRelative.item1, comp)
                && thisRelative.item2.Equals(otherRelative.item2, comp);
        }
        public address toAddress(address origin)
        {
            // address keeps column in item1 and row in item2, the opposite of Relative, which
            // keeps row in item1 and column in item2.
            rowIndex originRow = origin.item2;
            colIndex originCol = origin.item1;
            // An absolute reference ignores origin and returns its stored address unchanged.
            if (!(this is single.Relative))
            {
                return ((single.Absolute)this).item;
            }
            single.Relative relative = (single.Relative)this;
            // NewAddress takes column then row, so the relative column (item2) is added to
            // originCol and the relative row (item1) to originRow, using the index types' own +
            // operators.
            return address.NewAddress(originCol + relative.item2, originRow + relative.item1);
        }
        /// <summary>
        /// Compares fields with their own Equals, without the IEqualityComparer that the structural
        /// overload passes down to them.
        /// </summary>
        public bool Equals(single obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (this.Tag != obj.Tag)
            {
                return false;
            }
            if (this is single.Absolute)
            {
                return ((single.Absolute)this).item.Equals(((single.Absolute)obj).item);
            }
            single.Relative thisRelative = (single.Relative)this;
            single.Relative otherRelative = (single.Relative)obj;
            return thisRelative.item1.Equals(otherRelative.item1)
                && thisRelative.item2.Equals(otherRelative.item2);
        }
        /// <summary>
        /// Sealed together with GetHashCode, so both cases share one definition of equality and
        /// hashing and the two stay consistent with each other.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            single other = obj as single;
            return other != null && Equals(other);
        }
        /// <summary>
        /// Case with tag 0, holding one address that toAddress returns as is whatever origin it is
        /// given.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(Cellz.single.AbsoluteReferenceDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Absolute : single
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly address item;
            [DebuggerNonUserCode]
            internal Absolute(address item) : base() {
                this.item = item;
            }
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public address Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item;
                }
            }
        }
        /// <summary>
        /// Case with tag 1; item1 is the row index and item2 the column index, both added to an
        /// origin cell by toAddress.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(Cellz.single.RelativeReferenceDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Relative : single
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly rowIndex item1;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly colIndex item2;
            [DebuggerNonUserCode]
            internal Relative(Cellz.rowIndex item1, Cellz.colIndex item2) : base() {
                this.item1 = item1;
                this.item2 = item2;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public Cellz.rowIndex Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public Cellz.colIndex Item2
            {
                [DebuggerNonUserCode]
                get
                {
                    return this.item2;
                }
            }
        }
        /// <summary>
        /// Debugger proxy named in Absolute's DebuggerTypeProxy attribute; it shows the hidden item
        /// field as Item so the watch window displays the address.
        /// </summary>
        [SpecialName]
        internal class AbsoluteReferenceDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal single.Absolute _obj;
            [DebuggerNonUserCode]
            public AbsoluteReferenceDebugView(single.Absolute obj) {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public Cellz.address Item
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item;
                }
            }
        }
        /// <summary>
        /// Debugger proxy named in Relative's DebuggerTypeProxy attribute; it shows the hidden row
        /// and column fields as Item1 and Item2, in that order.
        /// </summary>
        [SpecialName]
        internal class RelativeReferenceDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal single.Relative _obj;
            [DebuggerNonUserCode]
            public RelativeReferenceDebugView(single.Relative obj) {
                this._obj = obj;
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public Cellz.rowIndex Item1
            {
                [DebuggerNonUserCode]
                get
                {
                    return this._obj.item1;
                }
            }
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public Cellz.colIndex Item2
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
