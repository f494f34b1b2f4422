/*
 * Builds spreadsheet XML by composing functions over an XmlWriter instead of writing to it
 * directly. writeElement is curried through three objects: the name gives an
 * ElementAttributesWriter, attributes give an ElementContentWriter, and content gives an
 * ElementWriter, which is the one of these that touches the XmlWriter. Content writers such as
 * SequenceWriter, TextContentWriter and EmptyWriter plug into that last step, so nesting
 * combinators yields one writer for a whole tree. Nothing is written until the outermost writer is
 * invoked with an XmlWriter, and each invocation writes the tree again.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Cellz
{
    /// <summary>
    /// Writers of the XML workbook format. A writer is a function of the XmlWriter; a combinator
    /// takes the writer of an element's content and gives the writer of the whole element.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class ExcelXmlWriter
    {
        /// <summary>
        /// Namespace that ElementWriter puts every element it starts into, the Workbook root
        /// included.
        /// </summary>
        public const string ns = "urn:schemas-microsoft-com:office:spreadsheet";

        /// <summary>The Workbook root, declaring the ss prefix, around its content.</summary>
        public static FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>> workbook
        {
            get { return WorkbookWriter; }
        }

        /// <summary>Worksheet ss:Name="Sheet1" around its content.</summary>
        public static FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>> worksheet
        {
            get { return WorksheetElement; }
        }

        /// <summary>
        /// Has the same combinator shape as worksheet: apply it to the writer of a row's content to
        /// get one writer for the row.
        /// </summary>
        public static FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>> row
        {
            get { return RowElement; }
        }

        public static FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>> cell
        {
            get { return CellElement; }
        }

        /// <summary>
        /// Curried: the attributes (prefix, local name, namespace, value), then the content writer,
        /// give the writer of the element name in ns.
        /// </summary>
        public static FSharpFunc<IEnumerable<Tuple<string, string, string, string>>, FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>>> writeElement(string name)
        {
            // Only the name is captured here; attributes and content come from later applications,
            // so one partial application can be reused for many elements of the same name.
            return new ElementAttributesWriter(name);
        }

        [Serializable]
        public class ElementAttributesWriter : FSharpFunc<IEnumerable<Tuple<string, string, string, string>>, FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>>>
        {
            public string name;

            internal ElementAttributesWriter(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// Each call makes a fresh ElementContentWriter, so the same name can be paired with
            /// different attribute sets.
            /// </summary>
            public override FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>> Invoke(IEnumerable<Tuple<string, string, string, string>> attributes)
            {
                return new ElementContentWriter(this.name, attributes);
            }
        }

        [Serializable]
        public class ElementContentWriter : FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>>
        {
            public string name;
            public IEnumerable<Tuple<string, string, string, string>> attributes;

            internal ElementContentWriter(string name, IEnumerable<Tuple<string, string, string, string>> attributes)
            {
                this.name = name;
                this.attributes = attributes;
            }

            /// <summary>
            /// Bundles name, attributes and content; still no output happens until the result is
            /// invoked with an XmlWriter.
            /// </summary>
            public override FSharpFunc<XmlWriter, Unit> Invoke(FSharpFunc<XmlWriter, Unit> content)
            {
                return new ElementWriter(this.name, this.attributes, content);
            }
        }

        [Serializable]
        public class ElementWriter : FSharpFunc<XmlWriter, Unit>
        {
            public string name;
            public IEnumerable<Tuple<string, string, string, string>> attributes;
            public FSharpFunc<XmlWriter, Unit> content;

            internal ElementWriter(string name, IEnumerable<Tuple<string, string, string, string>> attributes, FSharpFunc<XmlWriter, Unit> content)
            {
                this.name = name;
                this.attributes = attributes;
                this.content = content;
            }

            /// <summary>
            /// Writes start tag, attributes, content and end tag in that order; the nested content
            /// writer runs between start and end, which is what makes elements nest.
            /// </summary>
            public override Unit Invoke(XmlWriter writer)
            {
                writer.WriteStartElement("", this.name, ns);
                // Attributes must come before content, since XmlWriter rejects an attribute once
                // child nodes or text have been written. The sequence is enumerated afresh on
                // every Invoke, so a lazy sequence is re-evaluated each time; an empty one writes
                // no attributes.
                foreach (Tuple<string, string, string, string> attribute in this.attributes)
                {
                    // Item1 to Item4 are prefix, local name, namespace and value, matching the
                    // parameter order of WriteAttributeString.
                    writer.WriteAttributeString(attribute.Item1, attribute.Item2, attribute.Item3, attribute.Item4);
                }
                this.content.Invoke(writer);
                // Closes the innermost open element, so content writers must balance their own
                // starts and ends or this would close the wrong element.
                writer.WriteEndElement();
                // F# unit is represented as null in compiled code, so null is the unit result here
                // and in the other writers.
                return null;
            }
        }

        /// <summary>
        /// Writes nothing; given as content to an ElementWriter, XmlWriter then emits a
        /// self-closing tag for that element.
        /// </summary>
        [Serializable]
        public class EmptyWriter : FSharpFunc<XmlWriter, Unit>
        {
            public override Unit Invoke(XmlWriter writer)
            {
                return null;
            }
        }

        /// <summary>Writes each writer of the list in turn.</summary>
        [Serializable]
        public class SequenceWriter : FSharpFunc<XmlWriter, Unit>
        {
            public FSharpList<FSharpFunc<XmlWriter, Unit>> writers;

            public SequenceWriter(FSharpList<FSharpFunc<XmlWriter, Unit>> writers)
            {
                this.writers = writers;
            }

            public override Unit Invoke(XmlWriter writer)
            {
                // Runs writers head first, so list order is document order; an empty list writes
                // nothing, like EmptyWriter.
                foreach (FSharpFunc<XmlWriter, Unit> each in this.writers)
                {
                    each.Invoke(writer);
                }
                return null;
            }
        }

        /// <summary>Writes the text as element content, escaped as XML needs.</summary>
        [Serializable]
        public class TextContentWriter : FSharpFunc<XmlWriter, Unit>
        {
            public string text;

            public TextContentWriter(string text)
            {
                this.text = text;
            }

            public override Unit Invoke(XmlWriter writer)
            {
                // WriteString escapes characters such as < and &, so the text cannot inject
                // markup.
                writer.WriteString(this.text);
                return null;
            }
        }

        /// <summary>
        /// Content gives the writer of the Workbook root in ns with the attributes (the xmlns:ss
        /// declaration), holding baseWriter's output and then the content.
        /// </summary>
        [Serializable]
        public class NamespaceDeclarationWriter : FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>>
        {
            /// <summary>
            /// Runs inside Workbook before the content passed to Invoke.
            /// </summary>
            public FSharpFunc<XmlWriter, Unit> baseWriter;
            public FSharpList<Tuple<string, string, string, string>> attributes;

            public NamespaceDeclarationWriter(FSharpFunc<XmlWriter, Unit> baseWriter, FSharpList<Tuple<string, string, string, string>> attributes)
            {
                this.baseWriter = baseWriter;
                this.attributes = attributes;
            }

            public override FSharpFunc<XmlWriter, Unit> Invoke(FSharpFunc<XmlWriter, Unit> content)
            {
                // Builds the two-item list [baseWriter; content], which fixes baseWriter's output
                // ahead of the content.
                FSharpList<FSharpFunc<XmlWriter, Unit>> inside = FSharpList<FSharpFunc<XmlWriter, Unit>>.Cons(this.baseWriter, FSharpList<FSharpFunc<XmlWriter, Unit>>.Cons(content, FSharpList<FSharpFunc<XmlWriter, Unit>>.Empty));
                // Workbook goes into the same ns as every other element, so the ss prefix
                // declaration arrives only through these attributes.
                return new ElementWriter("Workbook", this.attributes, new SequenceWriter(inside));
            }
        }

        /// <summary>Passes content to the combinator it is built with.</summary>
        [Serializable]
        public class CombinatorWriter : FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>>
        {
            public FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>> element;

            public CombinatorWriter(FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>> element)
            {
                this.element = element;
            }

            public override FSharpFunc<XmlWriter, Unit> Invoke(FSharpFunc<XmlWriter, Unit> content)
            {
                // Delegates unchanged; the result is exactly what element gives for that content.
                return this.element.Invoke(content);
            }
        }

        /// <summary>
        /// WorksheetWriter, RowWriter and CellWriter add no behaviour to CombinatorWriter; they
        /// only give each level its own type.
        /// </summary>
        [Serializable]
        public class WorksheetWriter : CombinatorWriter
        {
            public WorksheetWriter(FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>> element) : base(element)
            {
            }
        }

        [Serializable]
        public class RowWriter : CombinatorWriter
        {
            public RowWriter(FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>> element) : base(element)
            {
            }
        }

        [Serializable]
        public class CellWriter : CombinatorWriter
        {
            public CellWriter(FSharpFunc<FSharpFunc<XmlWriter, Unit>, FSharpFunc<XmlWriter, Unit>> element) : base(element)
            {
            }
        }
    }
}
