using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using QuaneniaSoftware.Text.Lexing.Implementation;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
    /// <summary>
    /// Provides lexical state constants for the <see cref="XmlLexicalStateId"/> class.
    /// </summary>
    public class XmlLexicalStateId : LexicalStateIdProviderBase
    {
        /// <summary>
        /// IDs run without gaps from Default to CDataSection, so MinId and MaxId bound every state;
        /// a new state must take the next value and become MaxId.
        /// </summary>
        public const Int32 Default = 1;
        public const Int32 StartTag = 2;
        public const Int32 StartTagAttributeDoubleQuoteValue = 3;
        public const Int32 StartTagAttributeSingleQuoteValue = 4;
        public const Int32 EndTag = 5;
        public const Int32 Comment = 6;
        public const Int32 ProcessingInstruction = 7;
        public const Int32 DocTypeDeclaration = 8;
        public const Int32 DocTypeDeclarationInternalSubset = 9;
        public const Int32 Declaration = 10;
        public const Int32 CDataSection = 11;
	
        /// <summary>
        /// Gets the minimum ID value represented by the provider.
        /// </summary>
        public override Int32 MinId
        {
            get
            {
                return Default;
            }
        }
	
        /// <summary>
        /// Gets the maximum ID value represented by the provider.
        /// </summary>
        public override Int32 MaxId
        {
            get
            {
                return CDataSection;
            }
        }
	
        /// <summary>
        /// Returns a value indicating whether an ID is contained within the provider.
        /// </summary>
        /// <returns><see langword="true"/> if the ID is contained within the provider; otherwise, <see langword="false"/>.</returns>
        public override Boolean ContainsId(Int32 id)
        {
            // The range test holds only while the IDs stay contiguous; a gap would report unused
            // values as contained.
            return ((id >= MinId) && (id <= MaxId));
        }
	
        /// <summary>
        /// Returns the description for the specified ID.
        /// </summary>
        /// <param name="id">The ID to retrieve the description for.</param>
        /// <returns>The description for the specified ID; otherwise <see langword="null"/>.</returns>
        public override String GetDescription(Int32 id)
        {
            // Reflect until the ID is found
            FieldInfo[] fields = typeof(XmlLexicalStateId).GetFields(BindingFlags.Static | BindingFlags.Public);
            for (Int32 index = 0; index < fields.Length; index++)
            {
                FieldInfo field = fields[index];
                // GetValue returns a boxed Int32, so Equals compares values; a public static field
                // of another type would never match.
                if (id.Equals(field.GetValue(null)))
                {
                    Object[] attributes = field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    // A Description attribute takes precedence over the field name, which is the
                    // fallback when none is present.
                    return (((attributes != null) && (attributes.Length > 0)) ? ((DescriptionAttribute)attributes[0]).Description : field.Name);
                }
            }
            // Null is returned for any ID outside the declared constants, including zero.
            return null;
        }
	
        /// <summary>
        /// Returns the programmatic key for the specified ID.
        /// </summary>
        /// <param name="id">The ID to retrieve the key for.</param>
        /// <returns>The programmatic key for the specified ID; otherwise <see langword="null"/>.</returns>
        public override String GetKey(Int32 id)
        {
            // Reflect until the ID is found
            FieldInfo[] fields = typeof(XmlLexicalStateId).GetFields(BindingFlags.Static | BindingFlags.Public);
            for (Int32 index = 0; index < fields.Length; index++)
            {
                FieldInfo field = fields[index];
                // The key is always the field name, whatever description is attached.
                if (id.Equals(field.GetValue(null))) return field.Name;
            }
            return null;
        }
    }
}
