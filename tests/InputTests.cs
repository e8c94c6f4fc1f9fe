using System.Collections.Generic;
using System.Globalization;
using Lanretor.Formats;
using Lanretor.Input;
using Scenes;
using UnityEngine;
using Xunit;

/// <summary>
/// Gestures recognised from injected touches (the base of steering and the action, J8/J9) and currency
/// formatting (J45). The screen has 326 dpi, so 1 cm is 128.3 px.
/// </summary>
public class InputTests : GameTest
{
    readonly List<string> recognized = new List<string>();

    InputManager StartInput()
    {
        var camera = new GameObject("Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        InputManager input = new GameObject("InputManager").AddComponent<InputManager>();
        var tap = new TapGestureRecognizer();
        var swipe = new SwipeGestureRecognizer();
        tap.Recognized += r => recognized.Add("tap");
        swipe.Recognized += r => recognized.Add("swipe " + swipe.RecognizedDirections);
        input.AddGestureRecognizer(tap);
        input.AddGestureRecognizer(swipe);
        input.ObserveTouches();
        Player.Step();
        return input;
    }

    [Fact]
    public void J8J9_TapAndSwipeUp_AreRecognisedFromTouches()
    {
        StartInput();

        Driver.Tap(new Vector2(300, 300));
        Assert.Equal(new[] { "tap" }, recognized);

        // 500 px (3.9 cm) straight up in 0.1 s.
        Driver.Drag(new Vector2(500, 500), new Vector2(500, 1000), 5);
        Assert.Equal(new[] { "tap", "swipe Up" }, recognized);

        // A diagonal swipe is outside the default Cardinal directions.
        Driver.Drag(new Vector2(500, 500), new Vector2(900, 900), 5);
        Assert.Equal(new[] { "tap", "swipe Up" }, recognized);
    }

    [Theory]
    [InlineData(500, 1000, 20)] // 0.35 s: slower than 0.25 s
    [InlineData(500, 700, 5)] // 200 px = 1.6 cm: shorter than 2 cm
    [InlineData(520, 560, 2)] // moved 20 px x 60 px: too far for a tap, too short for a swipe
    public void J9_SlowOrShortMoves_AreNeitherTapNorSwipe(float toX, float toY, int frames)
    {
        StartInput();

        Driver.Drag(new Vector2(500, 500), new Vector2(toX, toY), frames);

        Assert.Empty(recognized);
    }

    [Fact]
    public void J9_HeldTouch_IsNoTap()
    {
        StartInput();

        // Held for 9 frames (0.15 s), longer than the 0.125 s a tap may last.
        Player.Touch(new Vector2(300, 300), TouchPhase.Began);
        Player.Step();
        for (int i = 0; i < 8; i++)
        {
            Player.Touch(new Vector2(300, 300), TouchPhase.Stationary);
            Player.Step();
        }
        Player.Touch(new Vector2(300, 300), TouchPhase.Ended);
        Player.Step();

        Assert.Empty(recognized);
    }

    [Theory]
    [InlineData("USD", "$1,234.50")]
    [InlineData("usd", "$1,234.50")]
    [InlineData("GBP", "£1,234.50")]
    [InlineData("JPY", "￥1,235")]
    public void J45_FormatCurrency_UsesACultureOfThatCurrency(string code, string expected)
    {
        Assert.Equal(expected, 1234.5m.FormatCurrency(code));
    }

    [Fact]
    public void J45_FormatCurrency_UnknownCode_IsPlainNumberInCurrentCulture()
    {
        CultureInfo saved = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal("1234,50", 1234.5m.FormatCurrency("XYZ"));
            Assert.Contains("€", 1234.5m.FormatCurrency("EUR"));
        }
        finally
        {
            CultureInfo.CurrentCulture = saved;
        }
    }
}
