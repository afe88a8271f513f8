/*
 * Drives GuiPage directly with page coordinates from 0 to 1. Each handled element's mouse events
 * are logged as strings in events, so a test can compare the whole sequence at once, and drawing
 * is checked through the quads in GL.Quads after a Draw or a frame. The last two tests start the
 * scene through the GameTest base, reach GameGuiManager on the camera and feed mouse input in
 * screen pixels through Play. xUnit builds a new instance for each test, so page and events start
 * empty every time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The drawn GUI: GuiPage's mouse handling and layout, the text content, and GameGuiManager's
/// screens through its public calls.
/// </summary>
public class GuiTests : GameTest
{
    readonly GuiPage page = new GuiPage();
    readonly List<string> events = new List<string>();

    /// <summary>
    /// Position, size and alignment point are fractions of the parent. Only when handled is true
    /// does the element get handlers; they log down, up, and clicked with the click's local
    /// position to two decimals.
    /// </summary>
    GuiElement element(string name, Vector2 position, Vector2 size, Vector2 alignment, bool handled)
    {
        GuiElement element = new GuiElement { Name = name, PositionRelParent = position, SizeRelParent = size, AlignmentPointLocal = alignment };
        if (handled)
        {
            element.OnMouseDown += (sender, button, localPos, down) => events.Add(sender.Name + " down");
            element.OnMouseUp += (sender, button, localPos, down) => events.Add(sender.Name + " up");
            element.OnClicked += (sender, button, localPos, down) => events.Add(sender.Name + " clicked at " + localPos.x.ToString("0.00") + "," + localPos.y.ToString("0.00"));
        }
        return element;
    }

    [Fact]
    public void ClickReachesTheButtonUnderItsLabel()
    {
        Vector2 center = new Vector2(0.5f, 0.5f);
        page.AddChild(element("button", center, center, center, true));
        page.AddChild(element("label", center, center, center, false));
        page.HandleMouseDown(0, new Vector3(0.5f, 0.5f));
        page.HandleMouseUp(0, new Vector3(0.5f, 0.5f));

        // The button sits at the centre with half the page's size, so it spans 0.25 to 0.75, and
        // the press at 0.5 is its middle, giving local 0.50,0.50. The label above it has no
        // handlers, and the press still reaches the button.
        Assert.Equal(new[] { "button down", "button up", "button clicked at 0.50,0.50" }, events);
    }

    [Fact]
    public void PressReleasedOffTheElementIsNoClick()
    {
        Vector2 center = new Vector2(0.5f, 0.5f);
        page.AddChild(element("button", center, center, center, true));
        page.HandleMouseDown(0, new Vector3(0.5f, 0.5f));
        // The release at 0.9 lies past the button's edge at 0.75, so up is still logged but no
        // click follows.
        page.HandleMouseUp(0, new Vector3(0.9f, 0.9f));

        Assert.Equal(new[] { "button down", "button up" }, events);
    }

    [Fact]
    public void InvisibleElementAndItsChildrenAreNeitherReachedNorDrawn()
    {
        Vector2 center = new Vector2(0.5f, 0.5f);
        GuiElement hidden = element("hidden", center, new Vector2(1, 1), center, true);
        hidden.AddChild(element("child", center, new Vector2(1, 1), center, true));
        hidden.Content = new TextureGuiContent { BorderMaterial = new Material(), TexRect = new Rect(0, 0, 1, 1) };
        // Only the parent is hidden, yet its visible child gets no press and the parent's bordered
        // texture content draws nothing.
        hidden.Visible = false;
        page.AddChild(hidden);
        page.HandleMouseDown(0, new Vector3(0.5f, 0.5f));
        page.HandleMouseUp(0, new Vector3(0.5f, 0.5f));
        GL.Quads.Clear();
        page.Draw();

        Assert.Empty(events);
        Assert.Empty(GL.Quads);
    }

    [Fact]
    public void NestedElementIsPlacedInItsParent()
    {
        Vector2 center = new Vector2(0.5f, 0.5f);
        GuiElement parent = element("parent", center, center, center, false);
        // The child's corner (1,1) is placed on the parent's corner (1,1). The parent spans 0.25
        // to 0.75, so the child, 0.2 of that or 0.1 of the page, spans 0.65 to 0.75, and 0.7 is
        // its middle.
        parent.AddChild(element("child", new Vector2(1, 1), new Vector2(0.2f, 0.2f), new Vector2(1, 1), true));
        page.AddChild(parent);
        page.HandleMouseDown(0, new Vector3(0.7f, 0.7f));
        page.HandleMouseUp(0, new Vector3(0.7f, 0.7f));
        // The point 0.6 lies left of the child and the parent has no handlers, so this press adds
        // nothing.
        page.HandleMouseDown(0, new Vector3(0.6f, 0.7f));

        Assert.Equal(new[] { "child down", "child up", "child clicked at 0.50,0.50" }, events);
    }

    [Fact]
    public void TextWrapsAtASpaceAndAlignsByItsFlags()
    {
        TextGuiContent text = new TextGuiContent
        {
            Font = (Font)Resources.Load("Fonts/standard40", typeof(Font)),
            FontData = (FontData)Resources.Load("Fonts/standard40Data", typeof(FontData)),
            Alignments = GuiTextAlignments.Right | GuiTextAlignments.Top,
            Text = "ABC DEF",
            TextSize = 0.1f,
        };
        GL.Quads.Clear();
        // Seven glyphs at 0.03 need 0.21, more than the rect's 0.2, so the text breaks at the
        // space into two lines of three glyphs, six quads with none for the space. Each line is
        // 0.09 wide, so right alignment starts both at 0.2 - 0.09 = 0.11. Top alignment puts the
        // first line at 1 - 0.1 = 0.9 and the second one line lower at 0.8.
        text.Draw(new Rect(0, 0, 0.2f, 1), 2);

        // Glyphs advance 0.6 line heights; 0.1 high at aspect 2 makes that 0.03 wide.
        Assert.Equal(6, GL.Quads.Count);
        Assert.Equal(new[] { 0.11f, 0.11f }, new[] { GL.Quads[0].Vertices[0].x, GL.Quads[3].Vertices[0].x }.Select(x => (float)System.Math.Round(x, 4)));
        Assert.Equal(new[] { 0.9f, 0.8f }, new[] { GL.Quads[0].Vertices[0].y, GL.Quads[3].Vertices[0].y }.Select(y => (float)System.Math.Round(y, 4)));
    }

    [Fact]
    public void ScreensDrawAndTheirButtonsSwapLookAndRaiseEvents()
    {
        Start();
        GameGuiManager gui = scene.Camera.GetComponent<GameGuiManager>();
        gui.OnRetryButtonClicked += (sender, e) => events.Add("retry");
        gui.ShowLevelStartGui(2, 9);
        gui.SetLevelCountdown(0.5f);
        Host.Frame(Commands.Step);
        Assert.Contains(GL.Quads, quad => quad.Material.name == "opaque");
        Assert.Equal(GuiState.LevelStart, gui.State);

        gui.ShowLevelDeathGui(12, 80, PlayerDeathType.Falling);
        // The retry button's middle, at 0.26 x 0.23 of the screen.
        Play("mouse 499 248 down");
        // While pressed, the button's texture coordinates start at 0.75, and after release at 1.0.
        // The release raises OnRetryButtonClicked once.
        Assert.Equal(0.75f, retryButton().TexCoords[0].y);
        Play("mouse 499 248 up");
        Assert.Equal(1.0f, retryButton().TexCoords[0].y);
        Assert.Equal(new[] { "retry" }, events);
    }

    GL.Quad retryButton()
    {
        // Single fails the test unless exactly one UI-texture quad has its first vertex at 0.06,
        // 0.105 within 0.001.
        return GL.Quads.Single(quad => quad.Texture != null && quad.Texture.name.EndsWith("/UI")
            && System.Math.Abs(quad.Vertices[0].x - 0.06f) < 0.001f && System.Math.Abs(quad.Vertices[0].y - 0.105f) < 0.001f);
    }

    [Fact]
    public void OutroTextReturnsToTheMenuOnlyAfterFourSeconds()
    {
        PlayerData.SetPlayerLevel(2);
        Start();
        Play("click 2", "wait 2.5");
        GameGuiManager gui = scene.Camera.GetComponent<GameGuiManager>();
        gui.ShowOutroGui();
        // A touch just after the outro appears leaves the menu hidden; the same touch after four
        // more seconds brings levelSelectPanel back.
        Play("mouse 960 540 down", "mouse 960 540 up");
        Assert.False(Panel("levelSelectPanel").activeSelf);

        Play("wait 4", "mouse 960 540 down", "mouse 960 540 up");
        Assert.True(Panel("levelSelectPanel").activeSelf);
    }
}
