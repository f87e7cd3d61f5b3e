/*
 * Drives the loaded scene through simulated time and keyboard input to check the startup music,
 * the speech text, a draining timer slider, and key remapping read from a bindings file.
 */
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void SceneStartsWithMusicSpeechAndFallingTimer()
    {
        Load();
        Run(2.7f);
        Assert.Contains("sound: Sounds/bgm", Output.ToString());
        Assert.Equal("Not really much of a game....", Find<TextMeshProUGUI>("Speech").text);
        float time = Find<SliderControl>("TimeRemaining").Slider.value;
        Assert.InRange(time, 90, 99);
        Run(0.2f);
        Assert.True(Find<SliderControl>("TimeRemaining").Slider.value < time);
    }

    [Theory]
    [InlineData("{\"P1Right\": \"l\"}", KeyCode.L)]
    [InlineData("{\"P1Right\": ", KeyCode.D)]
    [InlineData("{\"P1Right\": \"enter\"}", KeyCode.D)]
    public void KeyboardBindingsBesideTheDataFolderRemapKeys(string bindings, KeyCode right)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(folder, "KeyboardBindings.txt"), bindings);
        // Points the data path at a child of the temp folder, so the bindings file written above
        // sits beside the data folder rather than inside it.
        Application.dataPath = Path.Combine(folder, "Game_Data");
        Load();
        var player = Find<Transform>("Player");
        Run(0.3f);
        Hold(right, 0.5f);
        Assert.True(player.position.x > -1.5f);
    }
}
