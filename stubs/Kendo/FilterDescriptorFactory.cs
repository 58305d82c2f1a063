// Stand-in for the outside grid data library: parses the grid's URL filter syntax,
// e.g. "host~eq~'example.com'~and~(url~contains~'api'~or~code~gte~400)".

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Kendo.Mvc;

namespace Kendo.Mvc.Infrastructure
{
    public static class FilterDescriptorFactory
    {
        private static readonly Dictionary<string, FilterOperator> operators =
            new Dictionary<string, FilterOperator>(StringComparer.OrdinalIgnoreCase)
            {
                { "eq", FilterOperator.IsEqualTo },
                { "neq", FilterOperator.IsNotEqualTo },
                { "ne", FilterOperator.IsNotEqualTo },
                { "lt", FilterOperator.IsLessThan },
                { "lte", FilterOperator.IsLessThanOrEqualTo },
                { "le", FilterOperator.IsLessThanOrEqualTo },
                { "gt", FilterOperator.IsGreaterThan },
                { "gte", FilterOperator.IsGreaterThanOrEqualTo },
                { "ge", FilterOperator.IsGreaterThanOrEqualTo },
                { "contains", FilterOperator.Contains },
                { "doesnotcontain", FilterOperator.DoesNotContain },
                { "startswith", FilterOperator.StartsWith },
                { "endswith", FilterOperator.EndsWith },
                { "isnull", FilterOperator.IsNull },
                { "isnotnull", FilterOperator.IsNotNull },
                { "isempty", FilterOperator.IsEmpty },
                { "isnotempty", FilterOperator.IsNotEmpty },
                { "isnullorempty", FilterOperator.IsNullOrEmpty },
                { "isnotnullorempty", FilterOperator.IsNotNullOrEmpty }
            };

        /// <summary>
        /// Parses a filter expression. The result holds one descriptor: a single filter, or a group for
        /// "and"/"or" chains ("and" binds tighter than "or"; parentheses group). An empty input gives an
        /// empty list. Malformed input throws <see cref="FormatException"/>.
        /// </summary>
        public static IList<IFilterDescriptor> Create(string input)
        {
            var result = new List<IFilterDescriptor>();
            if (string.IsNullOrWhiteSpace(input))
            {
                return result;
            }

            var parser = new Parser(Tokenize(input));
            result.Add(parser.ParseExpression());
            parser.ExpectEnd();

            return result;
        }

        private enum TokenKind
        {
            OpenParen,
            CloseParen,
            Word,
            Text,
            Date
        }

        private class Token
        {
            public TokenKind Kind;
            public string Value;

            public Token(TokenKind kind, string value)
            {
                Kind = kind;
                Value = value;
            }

            public bool IsWord(string word)
            {
                return Kind == TokenKind.Word && string.Equals(Value, word, StringComparison.OrdinalIgnoreCase);
            }
        }

        private static List<Token> Tokenize(string input)
        {
            var tokens = new List<Token>();
            int i = 0;
            while (i < input.Length)
            {
                char c = input[i];
                if (c == '~' || char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '(')
                {
                    tokens.Add(new Token(TokenKind.OpenParen, "("));
                    i++;
                }
                else if (c == ')')
                {
                    tokens.Add(new Token(TokenKind.CloseParen, ")"));
                    i++;
                }
                else if (c == '\'')
                {
                    tokens.Add(new Token(TokenKind.Text, ReadQuoted(input, ref i)));
                }
                else
                {
                    int start = i;
                    while (i < input.Length && input[i] != '~' && input[i] != '(' && input[i] != ')' && input[i] != '\'')
                    {
                        i++;
                    }

                    string word = input.Substring(start, i - start).Trim();
                    if (word.Equals("datetime", StringComparison.OrdinalIgnoreCase) && i < input.Length && input[i] == '\'')
                    {
                        tokens.Add(new Token(TokenKind.Date, ReadQuoted(input, ref i)));
                    }
                    else
                    {
                        tokens.Add(new Token(TokenKind.Word, word));
                    }
                }
            }

            return tokens;
        }

        /// <summary>
        /// Reads a single-quoted literal starting at <paramref name="i"/>; two quotes stand for one.
        /// </summary>
        private static string ReadQuoted(string input, ref int i)
        {
            var text = new StringBuilder();
            i++;
            while (i < input.Length)
            {
                if (input[i] == '\'')
                {
                    if (i + 1 < input.Length && input[i + 1] == '\'')
                    {
                        text.Append('\'');
                        i += 2;
                        continue;
                    }

                    i++;
                    return text.ToString();
                }

                text.Append(input[i]);
                i++;
            }

            throw new FormatException("Unterminated quoted value in filter expression.");
        }

        private class Parser
        {
            private readonly List<Token> tokens;
            private int position;

            public Parser(List<Token> tokens)
            {
                this.tokens = tokens;
            }

            private Token Peek => position < tokens.Count ? tokens[position] : null;

            private Token Next()
            {
                if (position >= tokens.Count)
                {
                    throw new FormatException("Filter expression ended too early.");
                }

                return tokens[position++];
            }

            public void ExpectEnd()
            {
                if (Peek != null)
                {
                    throw new FormatException($"Unexpected '{Peek.Value}' in filter expression.");
                }
            }

            public IFilterDescriptor ParseExpression()
            {
                return ParseChain(FilterCompositionLogicalOperator.Or, "or", ParseAnd);
            }

            private IFilterDescriptor ParseAnd()
            {
                return ParseChain(FilterCompositionLogicalOperator.And, "and", ParseTerm);
            }

            private IFilterDescriptor ParseChain(FilterCompositionLogicalOperator logicalOperator, string word, Func<IFilterDescriptor> parseOperand)
            {
                var operands = new List<IFilterDescriptor> { parseOperand() };
                while (Peek != null && Peek.IsWord(word))
                {
                    position++;
                    operands.Add(parseOperand());
                }

                if (operands.Count == 1)
                {
                    return operands[0];
                }

                return new CompositeFilterDescriptor { LogicalOperator = logicalOperator, FilterDescriptors = operands };
            }

            private IFilterDescriptor ParseTerm()
            {
                if (Peek != null && Peek.Kind == TokenKind.OpenParen)
                {
                    position++;
                    IFilterDescriptor inner = ParseExpression();
                    if (Next().Kind != TokenKind.CloseParen)
                    {
                        throw new FormatException("Missing ')' in filter expression.");
                    }

                    return inner;
                }

                Token member = Next();
                if (member.Kind != TokenKind.Word)
                {
                    throw new FormatException($"Expected a field name but found '{member.Value}'.");
                }

                Token operatorToken = Next();
                if (operatorToken.Kind != TokenKind.Word || !operators.TryGetValue(operatorToken.Value, out FilterOperator filterOperator))
                {
                    throw new FormatException($"Unknown filter operator '{operatorToken.Value}'.");
                }

                object value = null;
                if (IsUnary(filterOperator))
                {
                    // The value of a unary operator is optional.
                    if (IsValue(Peek))
                    {
                        position++;
                    }
                }
                else
                {
                    Token valueToken = Next();
                    if (!IsValue(valueToken))
                    {
                        throw new FormatException($"Expected a value but found '{valueToken.Value}'.");
                    }

                    value = ConvertValue(valueToken);
                }

                return new FilterDescriptor(member.Value, filterOperator, value);
            }

            private static bool IsUnary(FilterOperator filterOperator)
            {
                return filterOperator == FilterOperator.IsNull || filterOperator == FilterOperator.IsNotNull
                    || filterOperator == FilterOperator.IsEmpty || filterOperator == FilterOperator.IsNotEmpty
                    || filterOperator == FilterOperator.IsNullOrEmpty || filterOperator == FilterOperator.IsNotNullOrEmpty;
            }

            private static bool IsValue(Token token)
            {
                if (token == null)
                {
                    return false;
                }

                return token.Kind == TokenKind.Text || token.Kind == TokenKind.Date
                    || (token.Kind == TokenKind.Word && !token.IsWord("and") && !token.IsWord("or"));
            }

            private static object ConvertValue(Token token)
            {
                if (token.Kind == TokenKind.Text)
                {
                    return token.Value;
                }

                if (token.Kind == TokenKind.Date)
                {
                    // The time part may use dashes instead of colons ("2020-01-31T13-45-00").
                    string text = Regex.Replace(token.Value, @"T(\d{2})-(\d{2})-(\d{2})", "T$1:$2:$3");
                    if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime date))
                    {
                        return date;
                    }

                    throw new FormatException($"Invalid date '{token.Value}' in filter expression.");
                }

                string word = token.Value;
                if (word.Equals("null", StringComparison.OrdinalIgnoreCase) || word.Equals("undefined", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }

                if (bool.TryParse(word, out bool flag))
                {
                    return flag;
                }

                if (long.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out long integer))
                {
                    return integer >= int.MinValue && integer <= int.MaxValue ? (object)(int)integer : integer;
                }

                if (double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                {
                    return number;
                }

                return word;
            }
        }
    }
}
