/*
 * Checks how DialogueLineUtility splits dialogue text into lines: newlines split except inside
 * braces, a limit of zero logs no error, text over the limit with no split character logs an
 * error, and the non-allocating variant reuses a list and returns how many entries it wrote.
 */
using System.Collections.Generic;
using ELLEDEX.DialogueSystem;
using Xunit;

namespace ELLEDEX.Tests
{
	public class DialogueLineUtilityTests
	{
		[Fact]
		public void SplitsAtNewlinesAndKeepsBracesWhole()
		{
			List<string> liLines = DialogueLineUtility.liCreateDialogueLinesFromText("First line\nSecond {a\nb} line", Dialogue_SO.c_iDialogueLineCharacterLimit);

			Assert.Equal(new[] { "First line", "Second {a\nb} line" }, liLines);
		}

		[Fact]
		public void LimitOfZeroLogsNoError()
		{
			string strOutput = SceneTest.strCaptureConsole(() => DialogueLineUtility.liCreateDialogueLinesFromText("One\nTwo", 0));

			Assert.DoesNotContain("Error", strOutput);
		}

		[Fact]
		public void OverTheLimitWithoutDelimiterLogsAnError()
		{
			string strOutput = SceneTest.strCaptureConsole(() => DialogueLineUtility.liCreateDialogueLinesFromText("A text far too long", 5));

			Assert.Contains("Error: Could not find any line-split character", strOutput);
		}

		[Fact]
		public void LeadingNewlineCountsOnlyWrittenLinesOfReusedList()
		{
			List<string> liLines = new List<string> { "old 1", "old 2", "old 3" };

			// The leading and blank newlines give no entries and doubled or leading spaces are
			// dropped, so two lines are written; only the first iCount entries are compared, since
			// the reused list can hold more.
			int iCount = DialogueLineUtility.iCreateDialogueLinesFromTextNonAlloc("\nA  b\n\n c", 0, liLines);

			Assert.Equal(2, iCount);
			Assert.Equal(new[] { "A b", "c" }, liLines.GetRange(0, iCount));
		}
	}
}
