using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using QuaneniaSoftware.Text.Implementation;
using QuaneniaSoftware.Text.Lexing;

namespace QuaneniaSoftware.Text.Languages.Xml.Implementation
{
	/// <summary>
	/// Implements an <see cref="ILineCommenter"/> for the Xml language.
	/// </summary>
	public class XmlLineCommenter : RangeLineCommenter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="XmlLineCommenter"/> class.
		/// </summary>
		public XmlLineCommenter()
			: base()
		{
			StartDelimiter = "<!--";
			EndDelimiter = "-->";
		}

		/// <summary>
		/// Comments a range of text.
		/// </summary>
		/// <param name="snapshot">The <see cref="ITextSnapshot"/> containing the source text.</param>
		/// <param name="positionRanges">A <see cref="ITextPositionRangeCollection"/> indicating the ranges of text in the snapshot to comment.</param>
		/// <param name="options">The <see cref="ITextChangeOptions"/> for the operation.</param>
		public override void Comment(ITextSnapshot snapshot, ITextPositionRangeCollection positionRanges, ITextChangeOptions options)
		{
			// If provided a zero-length range, expand to the entire line
			if ((snapshot != null) && (positionRanges != null) && (positionRanges.Count == 1))
				if (positionRanges[0].IsZeroLength)
				{
					// Only a single caret with no selection is expanded; several ranges or a real
					// selection go to the base unchanged.
					TextPosition startPosition = positionRanges[0].StartPosition;
					if (startPosition.Line < snapshot.Lines.Count)
					{
						// Get the first non-whitespace offset
						ITextSnapshotLine line = snapshot.Lines[startPosition.Line];
						// The range spans from the first non-whitespace character to the line end,
						// so indentation stays outside the comment delimiters.
						TextPositionRange range = new TextPositionRange(startPosition.Line, line.FirstNonWhitespaceCharacterOffset - line.StartOffset, startPosition.Line, line.Length);
						// A blank or whitespace-only line gives a zero-length range, and the caret
						// range is then passed on as it was.
						if (!range.IsZeroLength) positionRanges = TextPositionRange.CreateCollection(range, false);
					}
				}

			base.Comment(snapshot, positionRanges, options);
		}

		/// <summary>
		/// Searches within the given range for the sub-range that contains the comment.
		/// </summary>
		/// <param name="snapshotRange">The <see cref="TextSnapshotRange"/> to search.</param>
		/// <returns>A <see cref="TextRange"/> that locates comment within the specified <see cref="TextSnapshotRange"/>; otherwise <see langword="null"/>.</returns>
		protected override TextRange? FindCommentTextRange(TextSnapshotRange snapshotRange)
		{
			if (snapshotRange.IsDeleted) return null;

			// Fall back to token scanning only when the base finds no comment around the range.
			TextRange? result = base.FindCommentTextRange(snapshotRange);
			if (!result.HasValue)
			{
				ITextSnapshotReader reader = snapshotRange.Snapshot.GetReader(snapshotRange.StartOffset);
				IToken token = reader.Token;

				if (token != null)
				{
					switch (token.Id)
					{
						case XmlTokenId.CommentStart:
							// A caret inside the opening delimiter token is moved back to that
							// token's start.
							if (!reader.IsAtTokenStart) reader.Offset = token.StartOffset;
							break;
						case XmlTokenId.CommentEnd:
						case XmlTokenId.CommentText:
							// From comment text or the closing delimiter, walk back to the opening
							// delimiter token.
							reader.GoToPreviousTokenWithId(XmlTokenId.CommentStart);
							break;
					}

					token = reader.Token;
					if ((token != null) && (token.Id == XmlTokenId.CommentStart))
					{
						Int32 startIndex = token.StartOffset;

						reader.ReadToken();
						while (!reader.IsAtSnapshotEnd)
						{
							IToken nextToken = reader.ReadToken();
							// Scanning stops at the first token that is not part of the comment,
							// leaving token at the last comment piece.
							if ((nextToken == null) || ((nextToken.Id != XmlTokenId.CommentText) && (nextToken.Id != XmlTokenId.CommentEnd))) break;
							token = nextToken;
							if (token.Id == XmlTokenId.CommentEnd) break;
						}

						// For an unclosed comment the range ends after the last comment text
						// token, not at a closing delimiter.
						result = new TextRange(startIndex, token.EndOffset);
					}
				}
			}

			return result;
		}
	}
}
