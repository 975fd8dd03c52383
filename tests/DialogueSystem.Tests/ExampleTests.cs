/*
 * Runs the example program's Main with console output captured and checks that it exits with 0,
 * shows the highlight, and prints what the dialogue UI shows across two talks.
 */
using ELLEDEX.Examples;
using Xunit;

namespace ELLEDEX.Tests
{
	public class ExampleTests : SceneTest
	{
		[Fact]
		public void StartTalksTwiceAndPrintsWhatTheDialogueUIShows()
		{
			int iExitCode = 1;
			string strOutput = strCaptureConsole(() => iExitCode = Program.Main());

			Assert.Equal(0, iExitCode);
			Assert.Contains("Highlight shown: True, glow: 1, prompt: Talk", strOutput);
			string[] arShown = { "Dialogue mode: True", "Keeper Alma: \"Well met, traveller. I have kept this lighthouse for forty years.\" (Normal)",
				"Keeper Alma: \"When the lamp goes dark, the fog comes calling.\"", "Dialogue mode: False", "first encounter dialogue False, any dialogue True",
				"Dialogue mode: True", "Keeper Alma: \"Mind the rocks on your way down.\"", "Dialogue mode: False" };
			// Each search starts at the previous match, so the messages must appear in exactly
			// this order.
			int iAt = 0;
			foreach(string strShown in arShown)
			{
				iAt = strOutput.IndexOf(strShown, iAt);
				Assert.True(iAt >= 0, strShown);
			}
		}
	}
}
