using System.Collections.Generic;
using System.Drawing;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Languages.Xml;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting;
using QuaneniaSoftware.UI.WinForms.Controls.SyntaxEditor.Highlighting.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// Represents a class that provides <see cref="IClassificationType"/> objects for Xml syntax classification.
	/// </summary>
	public class XmlClassificationTypeProvider : IXmlClassificationTypeProvider
	{

		/// <summary>
		/// Every classification type is looked up in and registered into this one registry, which
		/// is fixed when the provider is constructed.
		/// </summary>
		IHighlightingStyleRegistry registry;
		/// <summary>
		/// These fields start null and are filled on first access; each getter then returns the
		/// same instance.
		/// </summary>
		IClassificationType xmlEntity;
		IClassificationType xmlDelimiter;
		IClassificationType xmlName;
		IClassificationType xmlAttribute;
		IClassificationType xmlAttributeValue;
		IClassificationType xmlComment;
		IClassificationType xmlProcessingInstruction;
		IClassificationType xmlDeclaration;
		IClassificationType xmlCDataSection;

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlClassificationTypeProvider"/> class.
		/// </summary>
		public XmlClassificationTypeProvider() : this(null) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="XmlClassificationTypeProvider"/> class.
		/// </summary>
		public XmlClassificationTypeProvider(IHighlightingStyleRegistry targetRegistry)
		{
			// A null registry means the shared ambient registry, so types created by different
			// default providers end up in the same store.
			if (targetRegistry == null)
				this.registry = AmbientHighlightingStyleRegistry.Instance;
			else
				this.registry = targetRegistry;
		}

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlEntity element.
		/// </summary>
		public IClassificationType XmlEntity
		{
			get
			{
				if (xmlEntity == null)
				{
					// The name is the registry key; a type already registered under it is reused,
					// so styles chosen elsewhere take precedence over the default colour set
					// below.
					const string classificationName = "Xml.Entity";
					xmlEntity = registry.GetClassificationType(classificationName);
					if (xmlEntity == null)
					{
						xmlEntity = new ClassificationType(classificationName, "Xml Entity");
						// The default style applies only when this provider creates the type
						// itself. Colours are ARGB with alpha 255, so this one is opaque pure red.
						this.registry.Register(xmlEntity, new HighlightingStyle(Color.FromArgb(255,255,0,0)));
					}
				}
				return xmlEntity;
			}
		}

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlDelimiter element.
		/// </summary>
		public IClassificationType XmlDelimiter
		{
			get
			{
				if (xmlDelimiter == null)
				{
					const string classificationName = "Xml.Delimiter";
					xmlDelimiter = registry.GetClassificationType(classificationName);
					if (xmlDelimiter == null)
					{
						xmlDelimiter = new ClassificationType(classificationName, "Xml Delimiter");
						this.registry.Register(xmlDelimiter, new HighlightingStyle(Color.FromArgb(255,0,0,255)));
					}
				}
				return xmlDelimiter;
			}
		}

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlName element.
		/// </summary>
		public IClassificationType XmlName
		{
			get
			{
				if (xmlName == null)
				{
					const string classificationName = "Xml.Name";
					xmlName = registry.GetClassificationType(classificationName);
					if (xmlName == null)
					{
						xmlName = new ClassificationType(classificationName, "Xml Name");
						this.registry.Register(xmlName, new HighlightingStyle(Color.FromArgb(255,128,0,0)));
					}
				}
				return xmlName;
			}
		}

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlAttribute element.
		/// </summary>
		public IClassificationType XmlAttribute
		{
			get
			{
				if (xmlAttribute == null)
				{
					const string classificationName = "Xml.Attribute";
					xmlAttribute = registry.GetClassificationType(classificationName);
					if (xmlAttribute == null)
					{
						xmlAttribute = new ClassificationType(classificationName, "Xml Attribute");
						// Attributes use the same default red as entities; the two are told apart
						// only by their classification names.
						this.registry.Register(xmlAttribute, new HighlightingStyle(Color.FromArgb(255,255,0,0)));
					}
				}
				return xmlAttribute;
			}
		}

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlAttributeValue element.
		/// </summary>
		public IClassificationType XmlAttributeValue
		{
			get
			{
				if (xmlAttributeValue == null)
				{
					const string classificationName = "Xml.AttributeValue";
					xmlAttributeValue = registry.GetClassificationType(classificationName);
					if (xmlAttributeValue == null)
					{
						xmlAttributeValue = new ClassificationType(classificationName, "Xml Attribute Value");
						this.registry.Register(xmlAttributeValue, new HighlightingStyle(Color.FromArgb(255,0,0,255)));
					}
				}
				return xmlAttributeValue;
			}
		}

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlComment element.
		/// </summary>
		public IClassificationType XmlComment
		{
			get
			{
				if (xmlComment == null)
				{
					const string classificationName = "Xml.Comment";
					xmlComment = registry.GetClassificationType(classificationName);
					if (xmlComment == null)
					{
						xmlComment = new ClassificationType(classificationName, "Xml Comment");
						this.registry.Register(xmlComment, new HighlightingStyle(Color.FromArgb(255,0,128,0)));
					}
				}
				return xmlComment;
			}
		}

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlProcessingInstruction element.
		/// </summary>
		public IClassificationType XmlProcessingInstruction
		{
			get
			{
				if (xmlProcessingInstruction == null)
				{
					const string classificationName = "Xml.ProcessingInstruction";
					xmlProcessingInstruction = registry.GetClassificationType(classificationName);
					if (xmlProcessingInstruction == null)
					{
						xmlProcessingInstruction = new ClassificationType(classificationName, "Xml Processing Instruction");
						// Processing instructions and declarations share opaque magenta
						// (255,255,0,255) by default.
						this.registry.Register(xmlProcessingInstruction, new HighlightingStyle(Color.FromArgb(255,255,0,255)));
					}
				}
				return xmlProcessingInstruction;
			}
		}

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlDeclaration element.
		/// </summary>
		public IClassificationType XmlDeclaration
		{
			get
			{
				if (xmlDeclaration == null)
				{
					const string classificationName = "Xml.Declaration";
					xmlDeclaration = registry.GetClassificationType(classificationName);
					if (xmlDeclaration == null)
					{
						xmlDeclaration = new ClassificationType(classificationName, "Xml Declaration");
						this.registry.Register(xmlDeclaration, new HighlightingStyle(Color.FromArgb(255,255,0,255)));
					}
				}
				return xmlDeclaration;
			}
		}

		/// <summary>
		/// Gets the <see cref="IClassificationType"/> object for the XmlCDataSection element.
		/// </summary>
		public IClassificationType XmlCDataSection
		{
			get
			{
				if (xmlCDataSection == null)
				{
					const string classificationName = "Xml.CDataSection";
					xmlCDataSection = registry.GetClassificationType(classificationName);
					if (xmlCDataSection == null)
					{
						xmlCDataSection = new ClassificationType(classificationName, "Xml CDataSection");
						// Mid grey (128,128,128) with full alpha.
						this.registry.Register(xmlCDataSection, new HighlightingStyle(Color.FromArgb(255,128,128,128)));
					}
				}
				return xmlCDataSection;
			}
		}

		/// <summary>
		/// Gets an <see cref="IHighlightingStyleRegistry"/> that is used to store the classification types.
		/// </summary>
		public IHighlightingStyleRegistry Registry
		{
			get { return registry; }
		}

		/// <summary>
		/// Registers all <see cref="IClassificationType"/> object provided by the class.
		/// </summary>
		public IEnumerable<IClassificationType> RegisterAll()
		{
			// Reading each property is what creates and registers any type not yet in the
			// registry, so this call registers all nine and returns them in a fixed order.
			return new IClassificationType[]{ XmlEntity, XmlDelimiter, XmlName, XmlAttribute, XmlAttributeValue, XmlComment, XmlProcessingInstruction, XmlDeclaration, XmlCDataSection };
		}
	}
}
