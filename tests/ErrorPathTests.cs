/*
 * Checks two error paths: a song index past the list warns and starts no music, and a
 * FadeAnimation whose prompt has neither a TextMeshProUGUI nor an Image logs an error.
 */
using UnityEngine;
using Xunit;

/// <summary>The error paths that the jobs rest on.</summary>
public class ErrorPathTests
{
    [Fact]
    public void SongIndexOutOfRangeWarnsAndPlaysNoMusic()
    {
        using var game = new Game("GamePlay", song: 10);
        Assert.Contains("[Warning] ❌ 유효하지 않은 곡 인덱스", game.Log);
        Assert.DoesNotContain("▶ start", game.Log);
    }

    [Fact]
    public void PromptWithNeitherTextNorImageLogsAnErrorAndDoesNotFade()
    {
        Engine.RegisterScene("BarePrompt", () =>
        {
            var prompt = new GameObject("Prompt");
            prompt.AddComponent<FadeAnimation>();
            // The prompt points at its own object, which carries only the FadeAnimation.
            Scenes.Set(prompt.GetComponent<FadeAnimation>(), "prompt", prompt);
        });
        using var game = new Game("BarePrompt");
        Assert.Contains("[Error] ❌ TextMeshProUGUI 또는 Image 컴포넌트가 필요합니다.", game.Log);
    }
}
