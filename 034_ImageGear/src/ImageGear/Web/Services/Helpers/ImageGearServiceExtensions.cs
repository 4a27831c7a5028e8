/*
 * Provides two small builders for service code: SearchReplace keeps an ordered list of plain-text
 * or regular-expression replacement rules and applies them to a string, and SqlCommandWrapper
 * creates a SqlCommand and adds parameters to it. Each Add call returns the same instance so calls
 * can be chained. SearchReplace rules run in the order they were added, each on the output of the
 * one before, so an earlier replacement can create or remove text that a later rule matches.
 * SqlCommandWrapper turns any failure while adding a parameter into a logged InvalidDataException
 * that names the command text and parameter.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ImageGear.Web.Services.Helpers
{
    class SearchReplace
    {
        // Helper structure for a single search and replace item
        // Has support for regular expressions and string search and replace
        public class SearchReplaceItem
        {
            // The search terms if we are doing string search and replace
            string[] _searchTerms;
            public string[] SearchTerms { get { return _searchTerms; } set { _searchTerms = value; } }

            // The string to replace the search term with
            string _replacement;
            public string Replacement { get { return _replacement; } set { _replacement = value; } }

            // See System.StringComparison
            System.StringComparison _comparison = System.StringComparison.OrdinalIgnoreCase;
            public System.StringComparison StringComparison { get { return _comparison; } set { _comparison = value; } }

            // Regular expressions mode
            bool _isRegex = true;
            public bool IsRegex { get { return _isRegex; } set { _isRegex = value; } }

            // The regular expressions after they are converted from strings
            Regex[] _regexes;
            public Regex[] Regexes
            {
                get
                {
                    return _regexes;
                }
                set
                {
                    _regexes = value;
                }
            }
        }

        /// <summary>
        /// Apply runs the rules in this list's order.
        /// </summary>
        private List<SearchReplaceItem> _searchReplaceObjects = new List<SearchReplaceItem>();

        public SearchReplace()
        {
        }

        /// <summary>
        /// A null item is dropped without error, and the same instance is returned.
        /// </summary>
        public SearchReplace Add(SearchReplaceItem item)
        {
            if (item != null)
            {
                _searchReplaceObjects.Add(item);
            }
            return this;
        }

        public SearchReplace Add(string[] searchTerms, string replacement, System.StringComparison comparison = System.StringComparison.OrdinalIgnoreCase)
        {
            // Nothing is added when the array is null or empty or the replacement is null; null
            // entries are filtered out, so an array of only nulls still adds a rule with no terms.
            if (searchTerms != null && searchTerms.Length > 0 && replacement != null)
            {
                _searchReplaceObjects.Add(new SearchReplaceItem
                {
                    SearchTerms = searchTerms.Where(s => s != null).ToArray(),
                    Replacement = replacement,
                    StringComparison = comparison,
                    IsRegex = false
                });
            }

            return this;
        }

        public SearchReplace Add(string searchTerm, string replacement, System.StringComparison comparison = System.StringComparison.OrdinalIgnoreCase)
        {
            // A null term still yields a one-element array, which the filter in the array overload
            // then empties.
            return Add(new[] { searchTerm }, replacement, comparison);
        }

        /// <summary>
        /// Patterns are compiled here, so an invalid pattern throws ArgumentException at Add time
        /// rather than in Apply. ECMAScript combines only with IgnoreCase, Multiline and Compiled,
        /// so other option sets throw ArgumentOutOfRangeException; an empty array adds a rule with
        /// no regexes.
        /// </summary>
        public SearchReplace AddRegex(string[] patterns, string replacement, RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ECMAScript)
        {
            if (patterns != null && replacement != null)
            {
                _searchReplaceObjects.Add(new SearchReplaceItem
                {
                    Regexes = patterns.Where(r => r != null).Select(r => new Regex(r, Options)).ToArray(),
                    Replacement = replacement,
                    IsRegex = true
                });
            }

            return this;
        }

        public SearchReplace AddRegex(string pattern, string replacement, RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ECMAScript)
        {
            return AddRegex(new[] { pattern }, replacement, Options);
        }

        public string Apply(string input)
        {
            foreach (var item in _searchReplaceObjects)
            {
                if (item.IsRegex)
                {
                    foreach (var regex in item.Regexes)
                    {
                        // Each regex replaces all of its matches in one pass, and the replacement
                        // may use substitutions such as $1.
                        input = regex.Replace(input, item.Replacement);
                    }
                }
                else
                {
                    foreach (var term in item.SearchTerms)
                    {
                        // Each search continues after the text just inserted, so a replacement
                        // that still contains the term is not searched again, as with "a"
                        // replaced by "aa". An empty term matches nothing.
                        if (term.Length == 0)
                        {
                            continue;
                        }
                        // With the default OrdinalIgnoreCase, "foo" also matches "FOO". Trace:
                        // input "abcabc", term "b", replacement "xx" finds index 1, giving
                        // "axxcabc", then searches from 3 and finds 5, giving "axxcaxxc".
                        var index = input.IndexOf(term, item.StringComparison);
                        while (index != -1)
                        {
                            input = input.Substring(0, index) + item.Replacement + input.Substring(index + term.Length);
                            index = input.IndexOf(term, index + item.Replacement.Length, item.StringComparison);
                        }
                    }
                }
            }

            return input;
        }
    }

    /// <summary>
    /// Only attaches the given connection to the command; opening, executing and disposing are left
    /// to callers through Command.
    /// </summary>
    class SqlCommandWrapper
    {
        string _commandText;
        public string CommandText { get { return _commandText; } private set { _commandText = value; } }

        SqlCommand _command;
        public SqlCommand Command { get { return _command; } private set { _command = value; } }

        public SqlCommandWrapper(SqlConnection connection, string commandText, System.Data.CommandType commandType)
        {
            // CommandText is assigned inside the constructor call, so it holds the same text as
            // the command for error messages.
            Command = new SqlCommand(CommandText = commandText, connection) { CommandType = commandType };
        }

        /// <summary>
        /// Picks one of three Parameters.Add forms: type and size when size is positive and a type
        /// is given, type only when size is 0 or less, and an untyped SqlParameter that infers its
        /// type from the string when sqlType is null. Typed values are converted through
        /// SqlImageParameter first.
        /// </summary>
        public SqlCommandWrapper AddParameter(string parameterName, string parameterValue, int size, System.Data.SqlDbType? sqlType)
        {
            try
            {
                if (size > 0 && sqlType.HasValue)
                {
                    Command.Parameters.Add(parameterName, sqlType.Value, size).Value = new global::ImageGear.Web.DataProviders.Internals.SqlImageParameter(sqlType.Value, parameterValue).ToSqlValue();
                }
                else if (sqlType.HasValue)
                {
                    Command.Parameters.Add(parameterName, sqlType.Value).Value = new global::ImageGear.Web.DataProviders.Internals.SqlImageParameter(sqlType.Value, parameterValue).ToSqlValue();
                }
                else
                {
                    // A size given without a type is ignored in this branch.
                    Command.Parameters.Add(new SqlParameter(parameterName, parameterValue));
                }
            }
            catch (Exception pae)
            {
                OnParameterFail(pae, parameterName, parameterValue);
            }

            return this;
        }

        /// <summary>
        /// The value's CLR type decides the SQL type; any exception from Add goes through the same
        /// failure path.
        /// </summary>
        public SqlCommandWrapper AddParameter(string parameterName, object parameterValue)
        {
            try
            {
                Command.Parameters.Add(new SqlParameter(parameterName, parameterValue));
            }
            catch (Exception pae)
            {
                OnParameterFail(pae, parameterName, parameterValue);
            }

            return this;
        }

        /// <summary>
        /// Logs and then always throws, so a failed parameter ends the chain with an
        /// InvalidDataException. Its message is formatted with the invariant culture from the
        /// command text, parameter name, value text or "null", and the original message; the
        /// original exception is not set as InnerException.
        /// </summary>
        void OnParameterFail(System.Exception pae, string parameterName, object parameterValue)
        {
            string error = string.Format(System.Globalization.CultureInfo.InvariantCulture, StringTable.Get(23972), CommandText, parameterName, parameterValue != null ? parameterValue.ToString() : "null", pae.Message);
            TraceLogger.Instance.Error(-1, error);
            throw new InvalidDataException(error);
        }
    }
}
