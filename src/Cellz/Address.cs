/*
 * Models spreadsheet cell positions: rowIndex wraps a zero-based row number whose text form is
 * one-based, and address pairs a colIndex with a rowIndex. address.parse splits text such as
 * "AB12" at its first digit and hands the letters to colIndex.parse and the digits to
 * rowIndex.parse. address.ToString reverses this by joining the two parts' own text. Both types
 * order, compare for equality and hash by value, and address does this column first, then row.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Cellz
{
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class rowIndex : IEquatable<rowIndex>, IStructuralEquatable, IComparable<rowIndex>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item;

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static rowIndex NewRowIndex(int item)
        {
            return new rowIndex(item);
        }

        [DebuggerNonUserCode]
        internal rowIndex(int item)
        {
            this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public int Item
        {
            [DebuggerNonUserCode]
            get
            {
                return this.item;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return 0;
            }
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            // Debugger display uses %A structured formatting rather than the one-based ToString
            // text.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<rowIndex, string>>(new PrintfFormat<FSharpFunc<rowIndex, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// A null argument makes this instance compare greater. Otherwise the raw zero-based values
        /// decide, e.g. 3 against 7 gives -1.
        /// </summary>
        public int CompareTo(rowIndex obj)
        {
            if (obj == null) return 1;
            int item = this.item;
            int otherItem = obj.item;
            if (item < otherItem)
                return -1;
            return item > otherItem ? 1 : 0;
        }

        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for an object of another type, while null
            // passes the cast and yields 1.
            return this.CompareTo((rowIndex)obj);
        }

        /// <summary>
        /// The comparer argument is not used, so this orders rows exactly as CompareTo(rowIndex)
        /// does.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            rowIndex other = (rowIndex)obj;
            if (other == null) return 1;
            int item = this.item;
            int otherItem = other.item;
            if (item < otherItem)
                return -1;
            return item > otherItem ? 1 : 0;
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Because hash starts at 0, the shift terms add nothing and the result is item -
            // 1640531527, e.g. item 4 gives -1640531523. Equal items therefore hash alike, which
            // matches Equals.
            hash = -1640531527 + (this.item + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            rowIndex other = obj as rowIndex;
            if (other == null)
                return false;
            return this.item == other.item;
        }

        public override string ToString()
        {
            int item = this.item;
            // Converts back to one-based text, so item 0 prints as "1".
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Microsoft.FSharp.Core.Unit, string, string, int>("%i")).Invoke(item + 1);
        }

        public static rowIndex parse(string s)
        {
            // int.Parse throws on null, non-numeric or out-of-range text. "0" is not rejected and
            // becomes -1.
            return rowIndex.NewRowIndex(int.Parse(s) - 1);
        }

        /// <summary>
        /// Adds the raw zero-based values, e.g. row "3" (2) plus row "4" (3) gives 5, which prints
        /// as "6". A null operand throws NullReferenceException.
        /// </summary>
        public static rowIndex operator +(rowIndex left, rowIndex right)
        {
            int leftItem = left.item;
            int rightItem = right.item;
            return rowIndex.NewRowIndex(leftItem + rightItem);
        }

        /// <summary>
        /// The difference is not clamped, so a smaller left row yields a negative index.
        /// </summary>
        public static rowIndex operator -(rowIndex left, rowIndex right)
        {
            int leftItem = left.item;
            int rightItem = right.item;
            return rowIndex.NewRowIndex(leftItem - rightItem);
        }

        public bool Equals(rowIndex obj)
        {
            if (obj == null)
                return false;
            return this.item == obj.item;
        }

        public sealed override bool Equals(object obj)
        {
            rowIndex other = obj as rowIndex;
            if (other == null)
                return false;
            return this.Equals(other);
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class address : IEquatable<address>, IStructuralEquatable, IComparable<address>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Column part of the address. item2 below holds the row.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly colIndex item1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly rowIndex item2;

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static address NewAddress(colIndex item1, rowIndex item2)
        {
            return new address(item1, item2);
        }

        [DebuggerNonUserCode]
        internal address(colIndex item1, rowIndex item2)
        {
            this.item1 = item1;
            this.item2 = item2;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        [DebuggerNonUserCode]
        public colIndex Item1
        {
            [DebuggerNonUserCode]
            get
            {
                return this.item1;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
        [DebuggerNonUserCode]
        public rowIndex Item2
        {
            [DebuggerNonUserCode]
            get
            {
                return this.item2;
            }
        }

        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return 0;
            }
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<address, string>>(new PrintfFormat<FSharpFunc<address, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public int CompareTo(address obj)
        {
            int result;
            if (obj == null) return 1;
            // The column decides the order. The row is consulted only when the columns tie.
            result = this.item1.CompareTo(obj.item1, LanguagePrimitives.GenericComparer);
            if (result < 0)
                return result;
            if (result > 0)
                return result;
            return this.item2.CompareTo(obj.item2, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((address)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            address other = (address)obj;
            int result;
            if (other == null) return 1;
            result = this.item1.CompareTo(other.item1, comp);
            if (result < 0)
                return result;
            if (result > 0)
                return result;
            return this.item2.CompareTo(other.item2, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // The row hash is folded in first and the column second. The shifts mix in the earlier
            // value, so swapping the two lines would change the result.
            hash = -1640531527 + (this.item2.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (this.item1.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            address other = obj as address;
            if (other != null)
            {
                // Both the column and the row must be equal under the given comparer. A
                // mismatching column short-circuits to false.
                if (this.item1.Equals(other.item1, comp))
                {
                    return this.item2.Equals(other.item2, comp);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public override string ToString()
        {
            rowIndex row = this.item2;
            colIndex col = this.item1;
            // %O formats each argument through its ToString, so the output is the column text
            // followed directly by the one-based row number.
            FSharpFunc<colIndex, FSharpFunc<rowIndex, string>> format = ExtraTopLevelOperators.PrintFormatToString<
                FSharpFunc<colIndex, FSharpFunc<rowIndex, string>>>(new PrintfFormat<
                FSharpFunc<colIndex, FSharpFunc<rowIndex, string>>, Microsoft.FSharp.Core.Unit, string, string,
                Tuple<colIndex, rowIndex>>("%O%O"));
            return FSharpFunc<colIndex, rowIndex>.InvokeFast<string>(format, col, row);
        }

        public static address parse(string s)
        {
            // Finds the first character in '0'..'9'. For "AB12" the index is 2, so the column text
            // is "AB" and the row text is "12", which is stored as 11. With no digit, IndexOfAny
            // returns -1 and Substring throws ArgumentOutOfRangeException.
            int index = s.IndexOfAny(SeqModule.ToArray<char>(Operators.CreateSequence<char>(Operators.OperatorIntrinsics.RangeChar('0', '9'))));
            string columnText = s.Substring(0, index);
            // Everything from the first digit onward goes to the row. In "A1B" the row text is
            // "1B", which int.Parse rejects.
            string rowText = s.Substring(index);
            return address.NewAddress(colIndex.parse(columnText), rowIndex.parse(rowText));
        }

        public bool Equals(address obj)
        {
            if (obj == null)
                return false;
            // Uses the typed Equals of colIndex and rowIndex. Like the structural overload, it
            // requires both parts to match.
            if (this.item1.Equals(obj.item1))
                return this.item2.Equals(obj.item2);
            return false;
        }

        public sealed override bool Equals(object obj)
        {
            // The as-cast yields null for any object that is not an address, so such objects
            // compare unequal.
            address other = obj as address;
            if (other == null)
                return false;
            return this.Equals(other);
        }
    }
}
