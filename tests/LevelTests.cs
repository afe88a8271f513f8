/*
 * Checks LevelLogic's cell lookups, item removal and reload on the level files, and the exact
 * point where the player meets level 3's rock polygon. It also checks where LevelRenderer places
 * the player and boulder quads. Each test starts the scene through GameTest and reaches LevelLogic
 * on the camera.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// LevelLogic reading the level files, the collision polygon as PlayerLogic meets it, and
/// LevelRenderer's drawing.
/// </summary>
public class LevelTests : GameTest
{
    LevelLogic Level { get { return scene.Camera.GetComponent<LevelLogic>(); } }

    [Fact]
    public void CellsAreEmptyOutsideTheLevelAndBeforeAnyLoad()
    {
        Start();
        // Before any LoadLevel every lookup is null. After loading level 1, cells at -1, at 20 and
        // at 1000, far past the goal of 50, are null too.
        Assert.Null(Level.GetElementReference(Niveau.Floor, 0));

        Level.LoadLevel(1);
        LevelElementReference floor = Level.GetElementReference(Niveau.Floor, 0);
        Assert.True(floor.Element.isCarrying);
        Assert.Equal((int)Niveau.Floor, floor.StartY);
        Assert.Null(Level.GetElementReference(Niveau.Floor, 20));
        Assert.Null(Level.GetElementReference(Niveau.Floor, -1));
        Assert.Null(Level.GetElementReference(Niveau.Floor, 1000));
        Assert.Equal(50, Level.Goal);
        Assert.Equal(7, Level.TotalCrystals);
    }

    [Fact]
    public void RemovedItemComesBackWhenTheLevelIsLoadedAgain()
    {
        Start();
        Level.LoadLevel(1);
        Assert.True(Level.GetElementReference(Niveau.Item, 10).Element.isCrystal);
        // RemoveItem clears the item, but loading level 1 again brings back the crystal at 10.
        Level.RemoveItem(10);
        Assert.Null(Level.GetElementReference(Niveau.Item, 10));

        Level.LoadLevel(1);
        Assert.NotNull(Level.GetElementReference(Niveau.Item, 10));
    }

    [Fact]
    public void RockKillsOnlyInsideItsPolygon()
    {
        PlayerData.SetPlayerLevel(3);
        Start();
        Play("click 3");
        WaitFor(() => Player.position.x >= 14.7f);

        // The rock's cell starts at 15 and its polygon at 15.1; the player is tested 0.2 ahead.
        while (Player.position.x + 0.2f < 15.1f)
        {
            Assert.Equal(PlayerState.Running, Player.state);
            Host.Frame(0.002f);
        }
        Host.Frame(0.002f);
        Assert.Equal(PlayerState.Dead, Player.state);
    }

    [Fact]
    public void RenderDrawsThePlayerAndTheBoulderWhereTheirPositionsSay()
    {
        Start();
        Renderer.enabled = true;
        Renderer.scrollX = 10;
        Renderer.playerPosition = new Vector3(12, -1);
        Renderer.boulderPosition = new Vector3(11, 0);
        GL.Quads.Clear();
        Renderer.Render();

        // The view is 8 units high and 8 * 16 / 9 wide, with its left edge at scrollX - 3 = 7. So
        // the player at 12 starts 5 units in, and the boulder at 11 spans 9 to 11.
        float unitsWide = 8 * 16 / 9f;
        GL.Quad player = GL.Quads.Single(quad => quad.Texture.name.EndsWith("/player"));
        Assert.Equal((12 - 7) / unitsWide, player.Vertices[0].x, 4);
        Assert.Equal(1 - 5 / 8f, player.Vertices[0].y, 4);
        Assert.Equal(1 - 3 / 8f, player.Vertices[2].y, 4);
        GL.Quad boulder = GL.Quads.Single(quad => quad.Texture.name.EndsWith("/boulder"));
        Assert.Equal((9 - 7) / unitsWide, boulder.Vertices[0].x, 4);
        Assert.Equal((11 - 7) / unitsWide, boulder.Vertices[2].x, 4);
    }
}
