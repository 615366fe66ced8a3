/*
 * Checks a parse request's text against XML Schema or DTD rules by reading it through a System.Xml
 * XmlReader, and returns any problems found as parse errors. Validate builds the reader settings
 * from Mode and the language's IXmlSchemaResolver, adds a namespace context holding that
 * resolver's default prefix mappings, and reads the text to the end. Problems come from two
 * places: validation events raised during the read, and an XmlException that stops it. Both go
 * through CreateParseError, which maps the reader's one-based line and column into the request's
 * text and stretches the error range over a name-like token. Mode defaults to Schema.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using QuaneniaSoftware.Internal;
using QuaneniaSoftware.Text.Parsing;
using QuaneniaSoftware.Text.Parsing.Implementation;
using QuaneniaSoftware.Text.RegularExpressions;
using QuaneniaSoftware.Text.Utility;
namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	
	public class XmlValidator : IXmlValidator
	{
		
		/// <summary>
		/// Shifts the reader's position back by the text reader's PositionDelta and clamps it at
		/// zero. The line is shifted first, then the character, but the character only when the
		/// result is on the first line. For example, delta (2,5) and position (2,7) become (0,7)
		/// and then (0,2).
		/// </summary>
		private IParseError CreateParseError(IParseRequest request, TextPosition position, string message)
		{
			// An empty position, meaning no location was reported, is placed at the start of the
			// text.
			if (position.IsEmpty)
			{
				position = new TextPosition(0, 0, false);
			}
			TextPosition parserOffsetDelta = (request.TextBufferReader == null) ? TextPosition.Zero : request.TextBufferReader.PositionDelta;
			if (parserOffsetDelta.Line > 0)
			{
				position = new TextPosition(Math.Max(0, position.Line - parserOffsetDelta.Line), position.Character, false);
			}
			if (position.Line == 0 && parserOffsetDelta.Character > 0)
			{
				position = new TextPosition(position.Line, Math.Max(0, position.Character - parserOffsetDelta.Character), false);
			}
			TextPosition endPosition = position;
			// Push and Pop save and restore the shared reader's location around this scan. The
			// scan extends endPosition over the run of TokenWordChars that starts at position; if
			// that run is empty, the range covers one character.
			if (request.Snapshot != null)
			{
				request.TextBufferReader.Push();
				try
				{
					request.TextBufferReader.Offset = request.Snapshot.PositionToOffset(position);
					while (this.TokenWordChars.Contains(request.TextBufferReader.Peek()))
					{
						request.TextBufferReader.Read();
						endPosition = request.TextBufferReader.Position;
					}
					if (endPosition == position)
					{
						endPosition = new TextPosition(position.Line, position.Character + 1, false);
					}
				}
				finally
				{
					request.TextBufferReader.Pop();
				}
			}
			return new ParseError(ParseErrorLevel.Error, message, new TextPositionRange(position, endPosition));
		}
		
		/// <summary>
		/// Returns null unless the resolver has at least one default prefix mapping, in which case
		/// the reader gets no predefined prefixes.
		/// </summary>
		private static System.Xml.XmlParserContext CreateParserContext(ISyntaxLanguage language)
		{
			IXmlSchemaResolver schemaResolver = (language != null) ? language.GetService<IXmlSchemaResolver>() : null;
			if (schemaResolver != null && schemaResolver.DefaultNamespacePrefixMappings != null && schemaResolver.DefaultNamespacePrefixMappings.Count > 0)
			{
				NameTable nameTable = new NameTable();
				XmlNamespaceManager namespaceManager = new XmlNamespaceManager(nameTable);
				foreach (KeyValuePair<string, string> entry in schemaResolver.DefaultNamespacePrefixMappings)
				{
					namespaceManager.AddNamespace(entry.Key, entry.Value);
				}
				return new System.Xml.XmlParserContext(nameTable, namespaceManager, null, XmlSpace.Default);
			}
			return null;
		}
		
		/// <summary>
		/// Schema and SchemaWithDtd turn on schema validation only when the resolver supplies a
		/// SchemaSet. Otherwise ValidationType stays None and Validate skips reading altogether.
		/// Dtd and SchemaWithDtd parse the DTD with an XmlUrlResolver so external DTDs can be
		/// loaded; Schema ignores it.
		/// </summary>
		private XmlReaderSettings CreateReaderSettings(ISyntaxLanguage language)
		{
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			readerSettings.ValidationType = ValidationType.None;
			switch (this.mode)
			{
			case XmlValidationMode.Schema:
			case XmlValidationMode.SchemaWithDtd:
				IXmlSchemaResolver schemaResolver = (language != null) ? language.GetService<IXmlSchemaResolver>() : null;
				if (schemaResolver != null && schemaResolver.SchemaSet != null)
				{
					readerSettings.ValidationType = ValidationType.Schema;
					readerSettings.Schemas = schemaResolver.SchemaSet;
				}
				break;
			case XmlValidationMode.Dtd:
				readerSettings.ValidationType = ValidationType.DTD;
				break;
			}
			switch (this.mode)
			{
			case XmlValidationMode.Schema:
				readerSettings.DtdProcessing = DtdProcessing.Ignore;
				break;
			case XmlValidationMode.Dtd:
			case XmlValidationMode.SchemaWithDtd:
				readerSettings.DtdProcessing = DtdProcessing.Parse;
				readerSettings.XmlResolver = new XmlUrlResolver();
				break;
			}
			return readerSettings;
		}
		
		/// <summary>
		/// Built on first use: word characters plus '-', ':' and '.'. Error ranges grow across
		/// these characters.
		/// </summary>
		private CharClass TokenWordChars
		{
			get
			{
				if (this.tokenWordChars == null)
				{
					this.tokenWordChars = new CharClass();
					this.tokenWordChars.AddRange(CharClass.Word);
					this.tokenWordChars.Add('-');
					this.tokenWordChars.Add(':');
					this.tokenWordChars.Add('.');
				}
				return this.tokenWordChars;
			}
		}
		
		public string DtdPath
		{
			get
			{
				return this.dtdPath;
			}
			set
			{
				if (this.dtdPath != value)
				{
					this.dtdPath = value;
				}
			}
		}
		
		public XmlValidationMode Mode
		{
			get
			{
				return this.mode;
			}
			set
			{
				this.mode = value;
			}
		}
		
		/// <summary>
		/// Overridable point where the reader is created; a null return means Validate reads
		/// nothing and reports no read errors.
		/// </summary>
		protected virtual XmlReader CreateXmlReader(TextReader reader, XmlReaderSettings settings, System.Xml.XmlParserContext context)
		{
			return XmlReader.Create(reader, settings, context);
		}
		
		[SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public IEnumerable<IParseError> Validate(IParseRequest request, IAstNode ast)
		{
			if (request == null)
			{
				throw new ArgumentNullException(ResourceStrings.AyI(5134));
			}
			// Without a buffer reader, Validate returns null; otherwise it returns a list, which
			// is empty when validation is off.
			if (request.TextBufferReader == null)
			{
				return null;
			}
			List<IParseError> parseErrors;
			using (TextReader textBufferReader = request.TextBufferReader.AsTextReader())
			{
				if (textBufferReader != null)
				{
					parseErrors = new List<IParseError>();
					// Validation events fire from inside reader.Read. Their one-based line and
					// column become zero-based, and IsValidationExceptionAllowed decides which
					// events become errors.
					ValidationEventHandler validationHandler = delegate(object sender, ValidationEventArgs e)
					{
						XmlSchemaException ex = e.Exception;
						if (ex != null && this.IsValidationExceptionAllowed(e))
						{
							parseErrors.Add(this.CreateParseError(request, new TextPosition(ex.LineNumber - 1, ex.LinePosition - 1, false), ex.Message));
						}
					};
					XmlReaderSettings settings = this.CreateReaderSettings(request.Language);
					if (settings != null && settings.ValidationType != ValidationType.None)
					{
						settings.ValidationEventHandler += validationHandler;
						System.Xml.XmlParserContext context = XmlValidator.CreateParserContext(request.Language);
						string path = null;
						// Switches the process-wide current directory to dtdPath for the duration
						// of the read, keeping the old one in path so it can be restored.
						// Filesystem failures leave the directory unchanged.
						if (this.mode == XmlValidationMode.Dtd || this.mode == XmlValidationMode.SchemaWithDtd)
						{
							if (!string.IsNullOrEmpty(this.dtdPath))
							{
								try
								{
									if (Directory.Exists(this.dtdPath))
									{
										path = Directory.GetCurrentDirectory();
										Directory.SetCurrentDirectory(this.dtdPath);
									}
								}
								catch (ArgumentException)
								{
								}
								catch (DirectoryNotFoundException)
								{
								}
								catch (FileNotFoundException)
								{
								}
								catch (IOException)
								{
								}
								catch (NotSupportedException)
								{
								}
								catch (System.Security.SecurityException)
								{
								}
								catch (UnauthorizedAccessException)
								{
								}
							}
						}
						try
						{
							using XmlReader reader = this.CreateXmlReader(textBufferReader, settings, context);
							if (reader != null)
							{
								// Reading every node to the end is what drives validation; the
								// node contents themselves are ignored.
								while (reader.Read())
								{
								}
							}
						}
						catch (XmlException ex)
						{
							string message = ex.Message;
							if (message != null)
							{
								// Messages that contain the first resource text are dropped. Other
								// messages are flattened to a single line and cut just after the
								// last occurrence of the second resource text.
								if (message.IndexOf(ResourceStrings.AyI(5462), StringComparison.Ordinal) == -1)
								{
									message = message.Replace('\r', ' ');
									message = message.Replace('\n', ' ');
									int lastSentenceIndex = message.LastIndexOf(ResourceStrings.AyI(5488), StringComparison.Ordinal);
									if (lastSentenceIndex != -1)
									{
										message = message.Substring(0, lastSentenceIndex + 1);
									}
								}
								else
								{
									message = null;
								}
							}
							if (!string.IsNullOrEmpty(message))
							{
								parseErrors.Add(this.CreateParseError(request, new TextPosition(ex.LineNumber - 1, ex.LinePosition - 1, false), message));
							}
						}
						catch
						{
						}
						finally
						{
							// Detaches the handler whether or not reading threw.
							settings.ValidationEventHandler -= validationHandler;
						}
						// A non-empty path means the directory was switched above, so it is
						// restored here.
						if (!string.IsNullOrEmpty(path))
						{
							try
							{
								Directory.SetCurrentDirectory(path);
							}
							catch (ArgumentException)
							{
							}
							catch (DirectoryNotFoundException)
							{
							}
							catch (FileNotFoundException)
							{
							}
							catch (IOException)
							{
							}
							catch (NotSupportedException)
							{
							}
							catch (System.Security.SecurityException)
							{
							}
						}
					}
					return parseErrors;
				}
			}
			return null;
		}
		
		
		/// <summary>
		/// Override to filter out particular validation events; the base version keeps them all.
		/// </summary>
		protected virtual bool IsValidationExceptionAllowed(ValidationEventArgs e)
		{
			return true;
		}
		
		/// <summary>
		/// Starts in Schema mode with no DTD directory, so the current directory is never changed
		/// until DtdPath is set.
		/// </summary>
		public XmlValidator()
		{
			this.mode = XmlValidationMode.Schema;
			this.dtdPath = null;
		}
		
		private CharClass tokenWordChars;
		
		private string dtdPath;
		
		private XmlValidationMode mode;
	}
}
