/*
 * Builds, once, the XML writers for a spreadsheet document: a namespace declaration for the
 * workbook, and Worksheet, Row and Cell elements. Each writer is an F# function that takes a
 * content writer, which is a function over an XmlWriter, and returns a new writer around that
 * content. The three elements are each made by giving writeElement a name and then an attribute
 * list, and the result is wrapped in the element's own writer class. Because every writer maps a
 * content writer to a writer, they can be nested, such as a cell writer passed as content to a row
 * writer.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Cellz
{
	static partial class ExcelXmlWriter
	{
		/// <summary>
		/// All four fields have the same shape, a function from a content writer to a writer. They
		/// are readonly and have no initializers, so only the static constructor below assigns
		/// them.
		/// </summary>
		internal static readonly Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>> WorkbookWriter;
		internal static readonly Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>> WorksheetElement;
		internal static readonly Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>> RowElement;
		internal static readonly Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>> CellElement;
		internal static int ElementDepth;
		/// <summary>
		/// Runs once, before any static member is first used. Field initializers in every part of
		/// this partial class run before this body, so a value that an initializer gives ns is
		/// already set when the tuples below read it.
		/// </summary>
		static ExcelXmlWriter() {
			Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit> emptyWriter = new EmptyWriter();
			// The one tuple pairs the xmlns prefix with the name ss and the value in ns. That is
			// the form XML uses to declare a namespace for the ss prefix.
			Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string>> workbookAttributes = Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string>>.Cons(new global::System.Tuple<string, string, string, string>("xmlns", "ss", null, ns), Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string>>.Empty);
			WorkbookWriter = new NamespaceDeclarationWriter(emptyWriter, workbookAttributes);
			// writeElement is curried. The element name is fixed here, the attribute list is
			// applied next, and the result still waits for a content writer.
			Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, string, string, string>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>>> worksheetElement = writeElement("Worksheet");
			// Name in the ss namespace is fixed to Sheet1, so every worksheet written through this
			// field gets that same name.
			Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string>> worksheetAttributes = Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string>>.Cons(new global::System.Tuple<string, string, string, string>("ss", "Name", ns, "Sheet1"), Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string>>.Empty);
			Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>> worksheetContent = worksheetElement.Invoke(worksheetAttributes);
			WorksheetElement = new WorksheetWriter(worksheetContent);
			Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, string, string, string>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>>> rowElement = writeElement("Row");
			// Rows and cells are given no attributes at this step.
			Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string>> rowAttributes = Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string>>.Empty;
			Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>> rowContent = rowElement.Invoke(rowAttributes);
			RowElement = new RowWriter(rowContent);
			Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.IEnumerable<global::System.Tuple<string, string, string, string>>, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>>> cellElement = writeElement("Cell");
			Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string>> cellAttributes = Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string, string, string>>.Empty;
			Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.XmlWriter, Microsoft.FSharp.Core.Unit>> cellContent = cellElement.Invoke(cellAttributes);
			// After this line all four readonly fields hold their final values.
			CellElement = new CellWriter(cellContent);
		}
	}
}
