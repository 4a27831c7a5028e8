/*
 * Parses a flat, brace-enclosed list of key: value pairs into a dictionary of strings. Keys are
 * quoted strings, and values are quoted strings or integers kept as text. Parse hands the text to
 * a private Reader, which walks it with one shared position from the opening brace, pair by pair,
 * up to the closing brace; Parse then checks that each required key is present. Any error from the
 * Reader, including reading past the end of the text, becomes a FormatException.
 */
using System;
using System.Collections.Generic;

namespace A
{
    internal sealed class KeyValueTextParser
    {
        public KeyValueTextParser()
        {
        }

        public Dictionary<string, string> Parse(string text, string[] requiredKeys)
        {
            // Null or empty text fails before any reading.
            if (string.IsNullOrEmpty(text))
            {
                throw new FormatException("Empty or missing xml text");
            }

            Dictionary<string, string> result = null;
            // Every exception, not only ParseException, is replaced by one FormatException, so the
            // failing position is not passed on.
            try
            {
                result = new Reader(text).ReadObject();
            }
            catch (Exception)
            {
                throw new FormatException("Invalid exif data format, xml reader attempt failed");
            }

            if ((requiredKeys != null) && (requiredKeys.Length != 0))
            {
                string[] array = requiredKeys;
                // Keys are compared with the dictionary's default case-sensitive comparer, and the
                // first missing key ends the check.
                foreach (string key in array)
                {
                    if (!result.ContainsKey(key))
                    {
                        throw new FormatException(string.Format("invalid/missing the key={0} ", key));
                    }
                }
            }

            return result;
        }

        public Dictionary<string, string> Parse(string text)
        {
            return this.Parse(text, (string[])null);
        }

        private class ParseException : Exception
        {
            public ParseException(string message) : base(message)
            {
            }
        }

        private class Reader
        {
            private string text;
            /// <summary>
            /// Index of the next unread character; each read method advances it past what it
            /// consumes without checking the text length first, so unterminated input ends in an
            /// exception.
            /// </summary>
            private int position;

            public Reader(string text)
            {
                this.text = text;
                this.position = 0;
            }

            public Dictionary<string, string> ReadObject()
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                // The brace must be the very first character, since leading whitespace is not
                // skipped; nothing after the closing brace is read.
                Expect('{');
                SkipWhitespace();
                if (!AtObjectEnd())
                {
                    while (true)
                    {
                        ReadPair(dictionary);
                        if (AtObjectEnd())
                        {
                            break;
                        }

                        // A comma must follow each pair and another pair is then required, so a
                        // trailing comma before the closing brace fails in ReadString.
                        Expect(',');
                        SkipWhitespace();
                    }
                }

                return dictionary;
            }

            private bool AtObjectEnd()
            {
                return this.text[position] == '}';
            }

            private void SkipWhitespace()
            {
                while (char.IsWhiteSpace(this.text[position]))
                {
                    position++;
                }
            }

            private string ReadNumber()
            {
                List<char> list = new List<char>();

                if (this.text[position] == '-')
                {
                    list.Add('-');
                    position++;
                }

                int k = 0;
                // Only an optional minus and decimal digits are taken, so a value such as 1.5
                // stops at the dot and then fails the comma check in ReadObject.
                while (char.IsDigit(this.text[position]))
                {
                    list.Add(this.text[position]);
                    position++;
                    ++k;
                }

                if (k == 0)
                {
                    throw new KeyValueTextParser.ParseException("No digit read");
                }

                return new string(list.ToArray());
            }

            private char ReadQuote()
            {
                if (this.text[position] == '"' || this.text[position] == '\'')
                {
                    char result = this.text[position];
                    position++;
                    return result;
                }

                throw new KeyValueTextParser.ParseException(string.Format("Expected string starts here {0}", position));
            }

            private string ReadValue()
            {
                SkipWhitespace();
                string result;

                // A quote selects a string value; anything else, including a nested object, goes
                // to ReadNumber and fails there unless it starts with a digit or minus.
                if (this.text[position] == '"' || this.text[position] == '\'')
                {
                    result = ReadString();
                }
                else
                {
                    result = ReadNumber();
                }

                SkipWhitespace();
                return result;
            }

            private void ReadPair(Dictionary<string, string> target)
            {
                SkipWhitespace();
                string key = ReadString();
                SkipWhitespace();
                Expect(':');
                string value = ReadValue();
                // A repeated key overwrites the earlier value.
                target[key] = value;
            }

            private string ReadString()
            {
                List<char> list = new List<char>();
                // The string ends only at the same quote character it opened with, so the other
                // quote kind may appear inside unescaped.
                char c = ReadQuote();
                bool flag = false;
                bool flag2 = false;

                while (!flag2)
                {
                    if (flag)
                    {
                        list.Add(this.text[position]);
                        position++;
                        flag = false;
                        continue;
                    }

                    // A backslash makes the next character literal with no translation, so \"
                    // yields a quote and \n yields the letter n.
                    if (this.text[position] == '\\')
                    {
                        flag = true;
                        position++;
                        continue;
                    }

                    if (this.text[position] == c)
                    {
                        flag2 = true;
                        position++;
                        continue;
                    }

                    list.Add(this.text[position]);
                    position++;
                }

                return new string(list.ToArray());
            }

            private void Expect(char expected)
            {
                if (this.text[position] != expected)
                {
                    throw new KeyValueTextParser.ParseException(string.Format("Expected char={0} at position={1}", expected, position));
                }

                position++;
            }
        }
    }
}
