using System;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// Provides the token IDs of the XML lexer.
	/// </summary>
	public static class XmlTokenId
	{
		/// <summary>An entity or character reference in content.</summary>
		public const Int32 Entity = 12001;
		/// <summary>Text in content, without white space.</summary>
		public const Int32 Text = 12002;
		/// <summary>White space in content.</summary>
		public const Int32 WhiteSpace = 12003;
		/// <summary>A "&lt;/" that no name follows.</summary>
		public const Int32 LoneEndTagStart = 12004;
		/// <summary>A "&lt;" that no name follows.</summary>
		public const Int32 LoneStartTagStart = 12005;
		/// <summary>Other text in a start tag: white space, or stray characters such as a "/" that no "&gt;" follows.</summary>
		public const Int32 StartTagText = 12006;
		/// <summary>The "&lt;" of a start tag.</summary>
		public const Int32 StartTagStart = 12007;
		/// <summary>The "&gt;" or "/&gt;" that ends a start tag.</summary>
		public const Int32 StartTagEnd = 12008;
		/// <summary>The name of a start tag.</summary>
		public const Int32 StartTagName = 12009;
		/// <summary>An attribute name.</summary>
		public const Int32 AttributeName = 12010;
		/// <summary>The zero-length end of a start tag that no "&gt;" closes, at the "&lt;" of the markup that follows.</summary>
		public const Int32 EmptyElementEnd = 12011;
		/// <summary>The text of an attribute value.</summary>
		public const Int32 AttributeValueText = 12012;
		/// <summary>The "=" of an attribute, with the white space around it and the opening quote.</summary>
		public const Int32 AttributeValueStart = 12013;
		/// <summary>The closing quote of an attribute value.</summary>
		public const Int32 AttributeValueEnd = 12014;
		/// <summary>The name of an end tag, with what follows it up to the "&gt;".</summary>
		public const Int32 EndTagName = 12015;
		/// <summary>The "&lt;/" of an end tag.</summary>
		public const Int32 EndTagStart = 12016;
		/// <summary>The "&gt;" of an end tag.</summary>
		public const Int32 EndTagEnd = 12017;
		/// <summary>The text of a comment.</summary>
		public const Int32 CommentText = 12018;
		/// <summary>The "&lt;!--" that starts a comment.</summary>
		public const Int32 CommentStart = 12019;
		/// <summary>The "--&gt;" that ends a comment.</summary>
		public const Int32 CommentEnd = 12020;
		/// <summary>The text of a processing instruction.</summary>
		public const Int32 ProcessingInstructionText = 12021;
		/// <summary>The "&lt;?" that starts a processing instruction.</summary>
		public const Int32 ProcessingInstructionStart = 12022;
		/// <summary>The "?&gt;" that ends a processing instruction.</summary>
		public const Int32 ProcessingInstructionEnd = 12023;
		/// <summary>The "&lt;?xml" that starts the XML declaration.</summary>
		public const Int32 DeclarationStart = 12024;
		/// <summary>The text of the XML declaration.</summary>
		public const Int32 DeclarationText = 12025;
		/// <summary>The "?&gt;" that ends the XML declaration.</summary>
		public const Int32 DeclarationEnd = 12026;
		/// <summary>The text of a document type declaration outside its internal subset.</summary>
		public const Int32 DocumentTypeText = 12027;
		/// <summary>The "&lt;!DOCTYPE" that starts a document type declaration.</summary>
		public const Int32 DocumentTypeStart = 12028;
		/// <summary>The "&gt;" that ends a document type declaration.</summary>
		public const Int32 DocumentTypeEnd = 12029;
		/// <summary>The "&lt;![CDATA[" that starts a CDATA section.</summary>
		public const Int32 CDataStart = 12030;
		/// <summary>The text of a CDATA section.</summary>
		public const Int32 CDataText = 12031;
		/// <summary>The "]]&gt;" that ends a CDATA section.</summary>
		public const Int32 CDataEnd = 12032;
		/// <summary>The "[" that starts the internal subset of a document type declaration.</summary>
		public const Int32 InternalSubsetStart = 12033;
		/// <summary>The text of the internal subset of a document type declaration.</summary>
		public const Int32 InternalSubsetText = 12034;
		/// <summary>The "]" that ends the internal subset of a document type declaration.</summary>
		public const Int32 InternalSubsetEnd = 12035;
	}
}
