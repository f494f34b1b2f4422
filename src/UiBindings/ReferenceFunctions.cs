/*
 * Expands a reference into the list of addresses it covers. A single cell yields one address and a
 * range yields its whole rectangle. Each cell is first resolved through toAddress against the
 * address of the cell that holds the formula.
 */
using System;
using Cellz;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace UiBindings
{
  internal static class ReferenceFunctions
  {
    [System.Serializable]
    internal class ToAddressList : FSharpFunc<reference, FSharpList<address>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public address fromAddress;
      internal ToAddressList (address fromAddress)
      {
        this.fromAddress = fromAddress;
      }
      public override FSharpList<address> Invoke(reference r)
      {
        if (r is reference.Single) {
          // A single reference gives a one-element list.
          address cell = ((reference.Single)r).item.toAddress(this.fromAddress);
          return FSharpList<address>.Cons(cell, FSharpList<address>.Empty);
        }
        reference.Range range = (reference.Range)r;
        address a = range.item1.toAddress(this.fromAddress);
        address b = range.item2.toAddress(this.fromAddress);
        // Every address of the rectangle, both corners included, whichever corner comes first.
        // The list is built from its end, so it reads column by column, as addresses sort.
        int firstCol = Math.Min(a.item1.item, b.item1.item), lastCol = Math.Max(a.item1.item, b.item1.item);
        int firstRow = Math.Min(a.item2.item, b.item2.item), lastRow = Math.Max(a.item2.item, b.item2.item);
        FSharpList<address> cells = FSharpList<address>.Empty;
        // For example, A3:B1 gives A1, A2, A3, B1, B2, B3. The corners' order does not matter.
        for (int col = lastCol; col >= firstCol; col--) {
          for (int row = lastRow; row >= firstRow; row--) {
            cells = FSharpList<address>.Cons(address.NewAddress(colIndex.NewColIndex(col), rowIndex.NewRowIndex(row)), cells);
          }
        }
        return cells;
      }
    }
  }
}
