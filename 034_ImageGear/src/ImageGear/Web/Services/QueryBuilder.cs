using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ImageGear.Web.Services
{
   /// <summary>
   /// Build SQL query with search and replace of values
   /// </summary>
   class QueryBuilder
   {
      /// <summary>
      /// Rules run in the order they were added, and each rule sees the text produced by the rules
      /// before it.
      /// </summary>
      private List<ReplacementRule> ReplacementRules = new List<ReplacementRule>();
      public QueryBuilder() { }

      /// <summary>
      /// Add a new replacement rule. This will allow you to conditionally (or unconditionally) change the command text
      /// based on values about to be added to the command.
      /// </summary>
      public QueryBuilder AddReplacementRule(ReplacementRule newReplacementRule)
      {
         if(newReplacementRule != null)
            ReplacementRules.Add(newReplacementRule);
         return this;
      }

      /// <summary>
      /// Add a new rule for static string replacement
      /// </summary>
      /// <param name="searchTermArray">Array of search terms. If the search term is not found, no replacement is performed</param>
      /// <param name="newValue">The new value that will replace the search terms in the command text</param>
      /// <param name="stringComparison">The string comparison type</param>
      public QueryBuilder AddReplacementRule(string[] searchTermArray,  string newValue, StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
      {
         // An empty array or a null replacement silently adds no rule, so the builder still
         // returns itself for chaining.
         if(searchTermArray != null && searchTermArray.Length > 0 && newValue != null)
            ReplacementRules.Add(new ReplacementRule() { SearchTerms = searchTermArray.Where(x=> x != null).ToArray(), Replacement = newValue, StringComparison = stringComparison, IsRegex = false });
         return this;
      }

      /// <summary>
      /// Add a new rule for static string replacement
      /// </summary>
      /// <param name="searchTerm">The search term. If the search term is not found, no replacement is performed</param>
      /// <param name="newValue">The new value that will replace the search term in the command text</param>
      /// <param name="stringComparison">The string comparison type</param>
      public QueryBuilder AddReplacementRule(string searchTerm, string newValue, StringComparison stringComparison = StringComparison.OrdinalIgnoreCase)
      {
         // A null term becomes an empty array of terms here, so the rule is added but never
         // replaces anything.
         return AddReplacementRule(new string[] { searchTerm }, newValue, stringComparison);
      }

      /// <summary>
      /// Add a new regular expression rule for string replacement
      /// </summary>
      /// <param name="regularExpressions">Array of regular expressions. If the string does not match any regular expressions in the array, no replacement is performed</param>
      /// <param name="newValue">The new value or pattern</param>
      /// <param name="regexOptions">The options used to optimize the regular expressions</param>
      public QueryBuilder AddReplacementRule(string[] regularExpressions, string newValue, RegexOptions regexOptions = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ECMAScript)
      {
         // Unlike the literal overload, an empty array still adds a rule, one whose regex list is
         // empty.
         if (regularExpressions != null && newValue != null)
            ReplacementRules.Add(new ReplacementRule() { Regexes = regularExpressions.Where(x => x != null).Select(x=> new Regex(x, regexOptions)).ToArray(), Replacement = newValue, IsRegex = true });
         return this;
      }

      /// <summary>
      /// Add a new regular expression rule for string replacement
      /// </summary>
      /// <param name="regularExpression">The regular expression. If the string does not match it, no replacement is performed</param>
      /// <param name="newValue">The new value or pattern</param>
      /// <param name="regexOptions">The options used to optimize the regular expression</param>
      public QueryBuilder AddReplacementRule(string regularExpression, string newValue, RegexOptions regexOptions = RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.ECMAScript)
      {
         return AddReplacementRule(new string[] { regularExpression }, newValue, regexOptions);
      }


      /// <summary>
      /// Applies every rule to the given text and returns the result; a null commandText throws on
      /// the first rule that searches it.
      /// </summary>
      public string UpdateCommandText(string commandText)
      {
         foreach(var rule in ReplacementRules)
         {
            if(rule.IsRegex)
            {
               // Replacement can use regex substitutions such as $1, and every match of each regex
               // is replaced.
               foreach(var regex in rule.Regexes)
                  commandText = regex.Replace(commandText, rule.Replacement);
            }
            else
            {
               foreach(var searchTerm in rule.SearchTerms)
               {
                  int startIndex = 0;
                  while(true)
                  {
                     // An empty term would match at every index and never end the loop, so it is
                     // skipped.
                     if(searchTerm.Length == 0) break;
                     int firstCharacter = commandText.IndexOf(searchTerm, startIndex, rule.StringComparison);
                     if(firstCharacter == -1) break;
                     commandText = (commandText.Substring(0, firstCharacter) + rule.Replacement + commandText.Substring(firstCharacter + searchTerm.Length));
                     // Scanning resumes after the inserted text so a replacement that contains the
                     // term is not matched again. Example: term "a", replacement "aa", text "xa"
                     // gives "xaa", then the search starts at index 3 and stops.
                     startIndex = firstCharacter + rule.Replacement.Length;
                  }
               }
            }
         }
         return commandText;
      }

      /// <summary>
      /// Holds one rule; IsRegex picks whether Regexes or SearchTerms is used, and the unused array
      /// may be null.
      /// </summary>
      public class ReplacementRule
      {
         public ReplacementRule()
         {
            StringComparison = StringComparison.OrdinalIgnoreCase;
            // A rule built directly defaults to regex mode, so setting only SearchTerms would make
            // UpdateCommandText read a null Regexes.
            IsRegex = true;
         }
         public string[] SearchTerms { get; set; }
         public string Replacement { get; set; }
         public StringComparison StringComparison { get; set; }
         public bool IsRegex { get; set; }
         public Regex[] Regexes { get; set; }
      }
   }




   /// <summary>
   /// A wrapper for SQL queries to make it easy to set input parameters
   /// </summary>
   class SQLQueryWrapper
   {
      public SQLQueryWrapper(SqlConnection sqlConnection, string commandText, CommandType commandType)
      {
         CommandText = commandText;
         Command = new SqlCommand(commandText, sqlConnection) { CommandType = commandType };
      }

      string m_commandText = null;
      public string CommandText
      {
         get { return m_commandText; }
         private set { m_commandText = value; }
      }
      SqlCommand m_command = null;
      public SqlCommand Command
      {
         get { return m_command; }
         private set { m_command = value; }
      }

      /// <summary>
      /// A positive size is used only when a type is also given; with no type, the string is bound
      /// as is and the provider infers the type.
      /// </summary>
      public SQLQueryWrapper AddParameter(string parameterName, string value, int size, SqlDbType? sqlDbType)
      {
         try
         {
            if (size > 0 && sqlDbType.HasValue)
            {
               switch (sqlDbType.Value)
               {
                  // The value is converted to the CLR type of sqlDbType before binding, so a bad
                  // value fails here and is reported by parameter name.
                  default: Command.Parameters.Add(parameterName, sqlDbType.Value, size).Value = new SQLParameterConversion(sqlDbType.Value, value).AsObject(); break;
               }
            }
            else if(sqlDbType.HasValue)
            {
               Command.Parameters.Add(parameterName, sqlDbType.Value).Value = new SQLParameterConversion(sqlDbType.Value, value).AsObject();
            }
            else
            {
               var sqlParameter = Command.Parameters.Add(new SqlParameter(parameterName, value));
            }
         }
         catch (Exception ex)
         {
            // Every binding failure is rethrown as InvalidDataException, with the command text,
            // name and value in the message.
            ThrowInvalidDataExceptionForParameterBinding(ex, parameterName, value);
         }
         return this;
      }

      public SQLQueryWrapper AddParameter(string parameterName, object value)
      {
         try
         {
            Command.Parameters.Add(new SqlParameter(parameterName, value));
         }
         catch (Exception ex)
         {
            ThrowInvalidDataExceptionForParameterBinding(ex, parameterName, value);
         }
         return this;
      }

      private void ThrowInvalidDataExceptionForParameterBinding(Exception ex, string parameterName, object value)
      {
         // A null value makes value.ToString() throw NullReferenceException here, which hides the
         // original error.
         string message = string.Format(CultureInfo.InvariantCulture, "{0}: {1} '{2}' '{3}'", this.CommandText, parameterName, value.ToString(), ex.Message);
         ImageGearTrace.TraceError(-1, message);
         // Throws after the trace, so the callers' return after the catch is never reached on
         // failure.
         throw new InvalidDataException(message);
      }
   }
}
