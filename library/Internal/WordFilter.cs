using System;
using System.Collections.Generic;

namespace QuaneniaSoftware.Internal
{
	/// <summary>
	/// Decides whether words are allowed, based on a list of words.
	/// </summary>
	internal partial class WordFilter
	{
		private HashSet<String> words;
		private FilterMode mode;

		/// <summary>
		/// Initializes a new instance of the <see cref="WordFilter"/> class.
		/// </summary>
		/// <param name="filter">The filter text.</param>
		/// <param name="currentWord">The word that stands in for the current item.</param>
		public WordFilter(String filter, String currentWord)
		{
			this.words = new HashSet<String>();

			// Null filter or current word is treated as empty, and surrounding whitespace is
			// removed before matching.
			filter = (filter ?? String.Empty).Trim();
			currentWord = (currentWord ?? String.Empty).Trim();

			// An empty filter admits every word.
			if ((filter.Length == 0) || (filter == ResourceStrings.AyI(5046)))
			{
				this.Mode = FilterMode.All;
				return;
			}

			// This mode denies only the current word, so a null current word denies the empty
			// string.
			if (filter == ResourceStrings.AyI(5060))
			{
				this.Mode = FilterMode.Exclude;
				this.words.Add(currentWord);
				return;
			}

			// Any other filter text is an allow list of whitespace-separated words.
			this.Mode = FilterMode.Include;
			String[] items = SplitWords(filter);
			if (items == null) return;

			foreach (String item in items)
			{
				if (item == ResourceStrings.AyI(5078))
					this.words.Add(String.Empty);
				else if (item == ResourceStrings.AyI(5096))
					this.words.Add(currentWord);
				else
					this.words.Add(item);
			}
		}

		/// <summary>
		/// Splits the filter text into its words.
		/// </summary>
		/// <param name="text">The text to split.</param>
		/// <returns>The words in the text.</returns>
		private static String[] SplitWords(String text)
		{
			// Repeated separators yield no empty entries, so an empty word can only be added
			// through the special token.
			return text.Split(new Char[] { ' ', '\t', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Gets or sets the filter mode.
		/// </summary>
		private FilterMode Mode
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
		/// Returns whether the specified word passes the filter.
		/// </summary>
		/// <param name="word">The word to check.</param>
		/// <returns><see langword="true"/> if the word is allowed; otherwise, <see langword="false"/>.</returns>
		public Boolean IsAllowed(String word)
		{
			FilterMode currentMode = this.Mode;
			if (currentMode == FilterMode.All) return true;
			// In Include mode a word not listed is refused, and a null word is refused in every
			// mode but All.
			if (currentMode == FilterMode.Exclude) return !this.words.Contains(word);
			return this.words.Contains(word);
		}
	}
}
