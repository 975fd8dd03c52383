using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace ELLEDEX.DialogueSystem
{
	public static class DialogueLineUtility
	{
		/// <summary>
		/// Only newlines split lines. The loop below still handles spaces if they are added here.
		/// </summary>
		private static readonly char[] s_arDelimiters = { '\n' };

		/// <param name="_iCharacterLimit">Character limit defines maximum amount of characters allowed per line. The actual limit may be a bit higher in exceptions. Set to 0 to disable.</param>
		public static List<string> liCreateDialogueLinesFromText(string _strText, int _iCharacterLimit)
		{
			List<string> liLines = new();

			iCreateDialogueLinesFromTextNonAlloc(_strText, _iCharacterLimit, liLines);

			return liLines;
		}

		/// <param name="_iCharacterLimit">Character limit defines maximum amount of characters allowed per line. Set to 0 to disable.</param>
		/// <returns> Returns amount of lines. </returns>
		public static int iCreateDialogueLinesFromTextNonAlloc(string _strText, int _iCharacterLimit, List<string> _list)
		{
			// Workaround for cases where double empty spaces cause the request for the translation to fail.
			string sanitizedText = Regex.Replace(_strText, "[ ]{2,}", " ");

			int iLineIndex = 0;

			do
			{
				int delimiterPos = iFindLastDelimiterPosition(sanitizedText);

				// This only logs. The text is still split at the last delimiter or kept whole.
				// A limit of 0 disables the check.
				if(_iCharacterLimit > 0 && sanitizedText.Length > _iCharacterLimit)
				{
					if(delimiterPos >= _iCharacterLimit)
					{
						Debug.LogError($"Could not find line-split character within character limit, text might be too long:\n{sanitizedText}");
					}
					else if(delimiterPos < 0)
					{
						Debug.LogError($"Could not find any line-split character in Text:\n{sanitizedText}");
					}
				}

				// With no delimiter the rest of the text becomes one line.
				if(delimiterPos < 0)
					delimiterPos = sanitizedText.Length - 1;

				string strLine = sanitizedText.Substring(0, delimiterPos + 1);
				strLine = strLine.Trim(' ', '\n');

				// Empty lines are skipped and take no slot, so the count returned is the count
				// of lines written.
				if(strLine.Length > 0)
				{
					// The list is overwritten in place. Entries past the returned count are kept
					// from earlier calls and must be ignored.
					if(_list.Count > iLineIndex)
					{
						_list[iLineIndex] = strLine;
					}
					else
					{
						_list.Add(strLine);
					}

					iLineIndex++;
				}

				int startFollowAfterDelimiter = delimiterPos + 1;

				// Leading spaces and newlines of the rest are skipped, so "a\n\n b" gives "a" and
				// "b".
				while(startFollowAfterDelimiter < sanitizedText.Length && (sanitizedText[startFollowAfterDelimiter] == ' ' || sanitizedText[startFollowAfterDelimiter] == '\n'))
				{
					startFollowAfterDelimiter++;
				}

				sanitizedText = sanitizedText.Substring(startFollowAfterDelimiter);
			}
			while(sanitizedText.Length > 0);

			return iLineIndex;
		}

		private static int iFindLastDelimiterPosition(string _strText)
		{
			int iOpen = 0;
			int iClose = 0;
			int iLength = _strText.Length;

			int iLastDelimiterPos = -1;

			for(int i = 0; i < iLength; i++)
			{
				char c = _strText[i];

				// Delimiters are only counted once the open and close braces balance, so a newline
				// inside "{...}" does not split the text.
				if(c == '{')
				{
					iOpen++;
				}
				else if(c == '}')
				{
					iClose++;
				}

				// Does not count delimiters when inside curly brackets.
				if(iOpen == iClose)
				{
					// Check delimiters
					if(s_arDelimiters.Contains(c))
					{
						iLastDelimiterPos = i;

						// Always end line after '\n'. Also trim out following delimiters.
						if(c == '\n')
						{
							return iLastDelimiterPos;
						}

						for(int j = i + 1; j < _strText.Length; j++)
						{
							char next = _strText[j];

							if(s_arDelimiters.Contains(next) == false)
								break;

							if(next == '\n')
							{
								return iLastDelimiterPos;
							}

							iLastDelimiterPos = j;
						}
					}
				}
			}

			return iLastDelimiterPos;
		}
	}
}
