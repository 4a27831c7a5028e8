/*
 * Reads a PDF's form fields with ImageGear and writes each field's name, type and values to both
 * the console and a text file. Main parses the command line, then ExtractDataFromPDFFormFields
 * sets up the PDF codec, loads the document and turns each requested field into a FieldInformation
 * through ExtractDataFromFormField. When no names are given, every field is used. Text fields
 * carry a string array and choice fields a ChoiceOptionDatum array in the untyped Data member, so
 * Main casts Data according to Type before printing. Main catches failures, prints a message, and
 * then waits for a key unless silent mode is on.
 */
using System;
using System.IO;
using System.Collections.Generic;

using ImageGear.Evaluation;
using ImageGear.Formats;
using ImageGear.Formats.PDF.Forms;
using ImageGear.Formats.PDF;

namespace ExtractFormFieldData
{
	class Program
	{
		/// <summary>
		/// Extracts information from PDF form field.
		/// </summary>
		/// <param name="field">Form field.</param>
		/// <returns>
		/// Extracted data or null if cannot extract data from field.
		/// </returns>
		static FieldInformation ExtractDataFromFormField(Field field)
		{
			// Stays null for field kinds other than choice and text, which callers treat as
			// unsupported.
			FieldInformation result = null;
			
			// A null field fails both type tests and falls through to the final branch.
			if (field as ChoiceField != null)
			{
				var choiceField = (ChoiceField)field;
				var choiceOptionData = new List<ChoiceOptionDatum>();
				
				foreach (var option in choiceField.Options)
					choiceOptionData.Add(new ChoiceOptionDatum(option.Label, option.ExportValue, option.Selected));
					
				// Data gets one ChoiceOptionDatum per entry, in Options order; Main casts it back
				// when Type is not Text.
				result = new FieldInformation(choiceField.FullName, choiceField.Type, choiceOptionData.ToArray());
			}
			else if (field as TextField != null)
			{
				var textField = (TextField)field;
				var textData = new string[textField.Values.Length];
				
				// The result holds its own array, separate from textField.Values, which stays
				// readable after the caller disposes the document.
				Array.Copy(textField.Values, textData, textField.Values.Length);
				
				result = new FieldInformation(textField.FullName, textField.Type, textData);
			}
			else if (field == null)
				throw new ArgumentNullException("field");
				
			return result;
		}
		
		/// <summary>
		/// Extracts information from specified form fields.
		/// </summary>
		/// <param name="pdfFilePath">The path to PDF file with field(s).</param>
		/// <param name="fieldNames">Names of fields for data extraction.</param>
		/// <returns>
		/// An array of FieldInformation instances that contains information from fields.
		/// </returns>
		static FieldInformation[] ExtractDataFromPDFFormFields(string pdfFilePath, ICollection<string> fieldNames)
		{
			// Insert PDF codec to filters list.
			ImGearEvaluationManager.Initialize();
			ImGearEvaluationManager.Mode = ImGearEvaluationMode.kNonCommercial;	
			ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
			
			// Initializes ImGear for PDF.
			ImGearPDF.Initialize();
			
			// Runs after the PDF format is inserted into Filters, because Get looks the format up
			// in that list.
			ImGearFileFormats.Filters.Get(ImGearFormats.kPDF).Parameters.GetByName("XFAAllowed").Value = true;
			
			var result = new List<FieldInformation>();
			
			// The cast throws InvalidCastException for a non-PDF document, which Main reports as
			// "not PDF".
			using (var stream = new FileStream(pdfFilePath, FileMode.Open, FileAccess.Read))
			using (var document = (ImGearPDFDocument)ImGearFileFormats.LoadDocument(stream))
			{
				var fields = document.Form.Fields;
				
				// With names given, a missing or unsupported field aborts the whole extraction.
				// With no names, unsupported fields are skipped silently.
				if (fieldNames.Count > 0)
				{
					foreach (var fieldName in fieldNames)
					{
						try
						{
							var field = fields[fieldName];
							var fieldData = ExtractDataFromFormField(field);
							
							if (fieldData == null)
								throw new ArgumentException(string.Format("Field name {0} references {1}. It is impossible to extract data from {1}.", fieldName, field.Type));
								
							result.Add(fieldData);
						}
						catch (ArgumentNullException)
						{
							// Any ArgumentNullException in the try, including the one from a null
							// lookup result, is reported as a missing field.
							throw new ArgumentException(string.Format("Field with name \"{0}\" is not found in form.", fieldName));
						}
					}
				}
				else
					foreach (var field in fields)
					{
						var fieldData = ExtractDataFromFormField(field);
						
						if (fieldData != null)
							result.Add(fieldData);
					}
			}
			
			// Terminates ImGear.
			ImGearPDF.Terminate();
			
			return result.ToArray();
		}
		
		public class CommandLineException : Exception
		{
			/// <summary>
			/// Shown for any bad argument, whatever the underlying parsing error was.
			/// </summary>
			private const string message = 
@"Error in command line arguments.
Usage:
FormFieldDataExtractor.exe [-f <path>] [-n <fieldName>] [-o <path>]
   -f <path>         defines the PDF file path for field data extraction
   -n <fieldName>    defines the field name of data should be extracted
                     any count of this option may be used
   -o <path>         defines the path of output text file
   -s                runs sample in silent mode (no console prompts)";
			        
			public CommandLineException()
				: base(message)
			{
			}
		}
		
		public class FieldInformation
		{
			public readonly string Name;
			public readonly FieldType Type;
			/// <summary>
			/// Holds a string[] when Type is Text and a ChoiceOptionDatum[] for choice fields.
			/// </summary>
			public readonly object Data;
			
			public FieldInformation(string name, FieldType type, object data)
			{
				this.Name = name;
				this.Type = type;
				this.Data = data;
			}
		}
		
		public class ChoiceOptionDatum
		{
			public readonly string Label;
			public readonly string Value;
			public readonly bool IsSelected;
				
			public ChoiceOptionDatum(string label, string value, bool isSelected)
			{
				this.Label = label;
				this.Value = value;
				this.IsSelected = isSelected;
			}
		}
		
		public class ConsoleAndFileLogger
		{
			private readonly string logFilePath;
			
			/// <summary>
			/// Deletes an existing log so that each run starts empty, because WriteLine only
			/// appends.
			/// </summary>
			public ConsoleAndFileLogger(string logFilePath)
			{
				this.logFilePath = logFilePath;
				
				if (File.Exists(this.logFilePath))
					File.Delete(this.logFilePath);
			}
			
			public void WriteLine(string format, params object[] arguments)
			{
				Console.WriteLine(format, arguments);
				
				// Opens and closes the file on every call, so each line is on disk before the next
				// one is written.
				using (var streamWriter = new StreamWriter(this.logFilePath, true))
					streamWriter.WriteLine(format, arguments);
			}
		}

		static void Main(string[] args)
		{
			bool silentMode = false;
			
			try
			{
				var selectedFieldNames = new List<string>();
				var pdfFilePath = AppDomain.CurrentDomain.BaseDirectory;
				var outputFilePath = "ExtractedData.txt";
				
				// By default, the PDF is looked up two directories above the executable's base
				// directory.
				pdfFilePath = Path.Combine(pdfFilePath, "..\\..\\Images", "acroform-all-fields.pdf");

				try
				{
					// The ++i reads the option's value. A trailing "-f" with no value indexes past
					// args, and the catch below turns that into usage text.
					for (var i = 0; i < args.Length; ++i)
						switch (args[i])
						{
							case "-f":
								pdfFilePath = args[++i];
								break;
								
							case "-n":
								selectedFieldNames.Add(args[++i]);
								break;
								
							case "-o":
								outputFilePath = args[++i];
								break;
								
							case "-s":
								silentMode = true;
								break;
								
							default:
								throw new Exception();
						}
				}
				catch
				{
					throw new CommandLineException();
				}
				
				var fieldsInformation = ExtractDataFromPDFFormFields(pdfFilePath, selectedFieldNames);
				// Created only after extraction succeeds, so a failed run leaves an earlier output
				// file untouched.
				var logger = new ConsoleAndFileLogger(outputFilePath);
				
				foreach (var fieldInformation in fieldsInformation)
				{
					switch (fieldInformation.Type)
					{
						case FieldType.Text:
						case FieldType.Choice:
						case FieldType.ListBox:
						case FieldType.ComboBox:
							break;
							
						default:
							continue;
					}
					
					logger.WriteLine("Field {0}", fieldInformation.Name);
					logger.WriteLine("   Type: {0}", fieldInformation.Type);
					logger.WriteLine("   Data:");
						
					if (fieldInformation.Type == FieldType.Text)
						foreach (var value in (string[])fieldInformation.Data)
							logger.WriteLine("      {0}", value);
					else
					{
						// Option numbers start at 0.
						var choiceOptionData = (ChoiceOptionDatum[])fieldInformation.Data;
						
						for (var i = 0; i < choiceOptionData.Length; ++i)
						{
							logger.WriteLine("      Option #{0}", i);
							
							var choiceOption = choiceOptionData[i];
							
							logger.WriteLine("         Label:    {0}", choiceOption.Label);
							logger.WriteLine("         Value:    {0}", choiceOption.Value);
							logger.WriteLine("         Selected: {0}", choiceOption.IsSelected);
						}
					}
				}
			}
			catch (InvalidCastException)
			{
				Console.WriteLine("Selected document is not PDF.");
			}
			catch (NullReferenceException)
			{
				// Any NullReferenceException raised in the try gets this message, whatever its
				// source.
				Console.WriteLine("Selected PDF document does not contain any form fields.");
			}
			catch (Exception exception)
			{
				Console.WriteLine(exception.Message);
			}
			
			// Parsing stops at the first bad argument. With "-x -s", for example, silentMode stays
			// false and the prompt is still shown.
			if (!silentMode)
			{
				Console.WriteLine("Press any key to exit sample...");
				Console.ReadKey();
			}
		}
	}
}
