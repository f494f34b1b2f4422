using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;

namespace Cellz
{
    /// <summary>
    /// Cell formulas: numbers, cell references such as A1, the operators + - * / with the usual
    /// precedence and left to right, parentheses, and SUM of a cell or a range such as A1:B3.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class Formula
    {
        /// <summary>
        /// Parses and computes the formula, the text after "=", of the cell at the address. Its
        /// references are found through reference.toList(at) and read from the sheet. Text that
        /// is no formula throws FormatException.
        /// </summary>
        public static double evaluate(string formula, address at, Sheet sheet)
        {
            Parser parser = new Parser(formula, at, sheet);
            double value = parser.sum();
            if (parser.peek() != '\0')
            {
                throw parser.error("an operator");
            }
            return value;
        }

        /// <summary>A recursive descent over the text, computing as it goes.</summary>
        private class Parser
        {
            private readonly string text;
            private readonly address at;
            private readonly Sheet sheet;
            private int position;

            internal Parser(string text, address at, Sheet sheet)
            {
                this.text = text;
                this.at = at;
                this.sheet = sheet;
            }

            /// <summary>The next character after any spaces, or '\0' at the end.</summary>
            internal char peek()
            {
                while (this.position < this.text.Length && this.text[this.position] == ' ') this.position++;
                return this.position < this.text.Length ? this.text[this.position] : '\0';
            }

            private bool accept(char c)
            {
                if (this.peek() != c) return false;
                this.position++;
                return true;
            }

            internal FormatException error(string expected)
            {
                string where = this.position < this.text.Length ? "at \"" + this.text.Substring(this.position) + "\"" : "at the end";
                return new FormatException("=" + this.text + ": " + expected + " is expected " + where + ".");
            }

            // sum := product (('+' | '-') product)*
            internal double sum()
            {
                double value = this.product();
                while (true)
                {
                    if (this.accept('+')) value += this.product();
                    else if (this.accept('-')) value -= this.product();
                    else return value;
                }
            }

            // product := factor (('*' | '/') factor)*
            private double product()
            {
                double value = this.factor();
                while (true)
                {
                    if (this.accept('*')) value *= this.factor();
                    else if (this.accept('/'))
                    {
                        // A zero divisor shows #ERR, not Infinity or NaN.
                        double divisor = this.factor();
                        if (divisor == 0) throw new DivideByZeroException("=" + this.text + ": a division by zero.");
                        value /= divisor;
                    }
                    else return value;
                }
            }

            // factor := number | '(' sum ')' | SUM '(' cell [':' cell] ')' | cell
            private double factor()
            {
                char c = this.peek();
                int start = this.position;
                if (this.accept('('))
                {
                    double value = this.sum();
                    if (!this.accept(')')) throw this.error(")");
                    return value;
                }
                if (char.IsAsciiDigit(c) || c == '.')
                {
                    while (this.position < this.text.Length && (char.IsAsciiDigit(this.text[this.position]) || this.text[this.position] == '.')) this.position++;
                    double number;
                    if (double.TryParse(this.text.Substring(start, this.position - start), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number)) return number;
                    this.position = start;
                    throw this.error("a number");
                }
                if (this.word().ToUpperInvariant() == "SUM" && this.accept('('))
                {
                    single first = this.cell("a cell such as A1");
                    reference cells = this.accept(':') ? reference.NewRange(first, this.cell("a cell such as A1")) : reference.NewSingle(first);
                    if (!this.accept(')')) throw this.error(")");
                    return this.total(cells);
                }
                this.position = start;
                return this.total(reference.NewSingle(this.cell("a number, a cell such as A1, SUM or (")));
            }

            /// <summary>Reads the letters and digits that stand next, such as SUM or A1.</summary>
            private string word()
            {
                this.peek();
                int start = this.position;
                while (this.position < this.text.Length && char.IsAsciiLetterOrDigit(this.text[this.position])) this.position++;
                return this.text.Substring(start, this.position - start);
            }

            /// <summary>A cell on the sheet, such as A1 or ab12, as an absolute reference.</summary>
            private single cell(string expected)
            {
                this.peek();
                int start = this.position;
                string name = this.word();
                if (!Regex.IsMatch(name, "^[A-Za-z]+[0-9]+$"))
                {
                    this.position = start;
                    throw this.error(expected);
                }
                address cell = address.parse(name.ToUpperInvariant());
                if (this.sheet.cell(cell) == null)
                {
                    this.position = start;
                    throw this.error("a cell on the sheet");
                }
                return single.NewAbsolute(cell);
            }

            /// <summary>The sum of what the referenced cells count as.</summary>
            private double total(reference cells)
            {
                double value = 0;
                foreach (address cell in reference.toList(this.at).Invoke(cells))
                {
                    value += this.sheet.number(cell);
                }
                return value;
            }
        }
    }
}
