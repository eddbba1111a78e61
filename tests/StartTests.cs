/*
 * Writes a PlayerPrefs.json holding saveQuality 2 into the app's Dati folder, then expects the
 * main screen and a quality dropdown showing 2.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void MainScreenShowsAndSavedQualityIsBack()
    {
        using (var app = new App())
        {
            Directory.CreateDirectory(app.Dati);
            File.WriteAllText(Path.Combine(app.Dati, "PlayerPrefs.json"), "{\"saveQuality\":\"2\"}");
            app.WaitFor("panelScrittaMain/MixTube: MixTube");
            app.Do("click menuButton");
            app.WaitFor("panelMenuMain/dpQuality: [2]");
        }
    }
}
