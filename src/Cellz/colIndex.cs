/*
 * A one-case union that wraps a zero-based column number. Equality, hashing and ordering all read
 * only the stored int, so two instances holding the same number are equal, hash alike and sort by
 * that number. ToString and parse convert between the number and column letters, and the + and -
 * operators combine the numbers of two columns. NewColIndex accepts any int, including negative
 * ones.
 */
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Cellz
{
    /// <summary>
    /// The column half of an address, stored zero-based and printed as column letters: 0 is "A",
    /// 25 is "Z" and 26 is "AA".
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class colIndex : IEquatable<colIndex>, IStructuralEquatable, IComparable<colIndex>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Sheet.cell reads this field directly through an address, so it must stay the zero-based
        /// column.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int item;

        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        public static colIndex NewColIndex(int item)
        {
            return new colIndex(item);
        }

        [DebuggerNonUserCode]
        internal colIndex(int item)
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
                // There is only one case, so the tag is always 0.
                return 0;
            }
        }

        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<colIndex, string>>(new PrintfFormat<FSharpFunc<colIndex, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        public int CompareTo(colIndex obj)
        {
            // Any non-null column sorts after null.
            if (obj == null) return 1;
            int item = this.item;
            int otherItem = obj.item;
            if (item < otherItem)
                return -1;
            return item > otherItem ? 1 : 0;
        }

        public int CompareTo(object obj)
        {
            // An object that is not a colIndex throws InvalidCastException. Null casts fine and
            // reaches the typed overload, which returns 1.
            return this.CompareTo((colIndex)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            // The comparer is not used, so this orders exactly as CompareTo(colIndex) does.
            colIndex other = (colIndex)obj;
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
            // The hash starts at 0, so the shifted terms add nothing and the result is item -
            // 1640531527. For example, item 3 gives -1640531524. The comparer is ignored.
            hash = -1640531527 + (this.item + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode()
        {
            // Both overloads use the same formula, so equal items give equal hashes, as Equals
            // requires.
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            colIndex other = obj as colIndex;
            if (other == null)
                return false;
            return this.item == other.item;
        }

        public override string ToString()
        {
            // Letters in base 26 with no zero digit: each step takes the last letter off
            // item + 1, so 25 prints "Z" and 26 prints "AA".
            string letters = "";
            // Item 27 gives rest 28, whose last letter is (27 % 26) = 1, "B". Then rest becomes 27
            // / 26 = 1, giving "A", and the result is "AB". A negative item skips the loop and
            // prints "".
            for (int rest = this.item + 1; rest > 0; rest = (rest - 1) / 26)
            {
                letters = (char)('A' + (rest - 1) % 26) + letters;
            }
            return letters;
        }

        public static colIndex parse(string s)
        {
            // Reverses ToString: "AB" gives 27. Null text throws NullReferenceException, and empty
            // text or anything but the letters A to Z throws FormatException.
            if (s.Length == 0)
                throw new FormatException("A column needs at least one letter.");
            int number = 0;
            foreach (char c in s)
            {
                if (c < 'A' || c > 'Z')
                    throw new FormatException("A column is written in the letters A to Z, not " + s + ".");
                // Checked arithmetic throws OverflowException on a very long column instead of
                // wrapping. For "AB" the steps are 0*26+1 = 1, then 1*26+2 = 28, and 28 - 1 = 27.
                // Lowercase letters fail the check above, which is why Formula upper-cases names
                // first.
                number = checked(number * 26 + (c - 'A' + 1));
            }
            return colIndex.NewColIndex(number - 1);
        }

        /// <summary>
        /// Both operands must be non-null. The zero-based values are added, so columns printed "C"
        /// and "B" (2 + 1) give a column printed "D" (3).
        /// </summary>
        public static colIndex operator +(colIndex left, colIndex right)
        {
            int leftItem = left.item;
            int rightItem = right.item;
            // There is no range check, so the sum may name a column past the sheet's edge.
            return colIndex.NewColIndex(leftItem + rightItem);
        }

        public static colIndex operator -(colIndex left, colIndex right)
        {
            int leftItem = left.item;
            int rightItem = right.item;
            // The difference can be negative: "B" - "C" gives -1, which ToString prints as "".
            return colIndex.NewColIndex(leftItem - rightItem);
        }

        public bool Equals(colIndex obj)
        {
            if (obj == null)
                return false;
            return this.item == obj.item;
        }

        public sealed override bool Equals(object obj)
        {
            colIndex other = obj as colIndex;
            if (other == null)
                return false;
            // A null or a non-colIndex argument gives false before the typed Equals runs.
            return this.Equals(other);
        }
    }
}
