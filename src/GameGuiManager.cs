/*
 * Builds a fixed set of screen trees once in Awake (tutorial, level start, death, goal, outro and
 * an empty in-level screen) and shows one at a time by swapping what is attached to a single
 * GuiPage; each public Show method also sets State. Update polls the mouse every frame and passes
 * screen-normalised positions to the page, whose element callbacks here become the public events.
 * Localisation must be loaded before fonts are chosen and texts are built, and onAspectChanged
 * keeps artifact images square when the window shape changes. Render draws the page in a 0..1
 * orthographic space, and the TextMeshPro fields carry the in-level crystal and progress readouts.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GameGuiManager : MonoBehaviour
{
	/// <summary>
	/// Current screen, read through State; Awake sets it to Off and each Show method overwrites it
	/// before swapping the page contents.
	/// </summary>
	GuiState state;

	/// <summary>
	/// Raised by level_OnClicked only when the clicked level is accepted, after levelID has been
	/// updated to it.
	/// </summary>
	public event SelectLevelEventHandler OnLevelSelected;

	/// <summary>
	/// Raised with null event args when either half of the tutorial screen is clicked.
	/// </summary>
	public event System.EventHandler OnTutorialFinished;

	public event System.EventHandler OnRetryButtonClicked;

	public event System.EventHandler OnMenuButtonClicked;

	public event System.EventHandler OnWinButtonClicked;

	/// <summary>
	/// Raised only after the outro text has appeared; see gameend_OnClicked.
	/// </summary>
	public event System.EventHandler OnOutroClicked;

	/// <summary>
	/// Used as border material for images and buttons and for the shared frame's border.
	/// </summary>
	public Material transparentMaterial;
	/// <summary>
	/// Fill material of the shared frame and material of the full-screen outro image.
	/// </summary>
	public Material opaqueMaterial;
	public Material tutorialMaterial;

	/// <summary>
	/// When true, level_OnClicked accepts any level ID, whatever PlayerData.PlayerLevel is.
	/// </summary>
	public bool doNotLockLevels;
	public bool debugAds;

	/// <summary>
	/// TextMeshPro labels written by SetLevelCrystalCount and SetLevelProgress; they are not part
	/// of the GuiPage tree.
	/// </summary>
	public TextMeshProUGUI crystalCountText;
	public TextMeshProUGUI levelProgressText;

	/// <summary>
	/// Set once by selectFonts according to Localisation.RequiresFallbackFont; each Font is paired
	/// with its FontData asset.
	/// </summary>
	Font currentFontLarge;
	FontData currentFontDataLarge;
	Font currentFontExtraLarge;
	FontData currentFontDataExtraLarge;

	/// <summary>
	/// Atlas loaded from the folder for the current tile resolution; the frame and every button
	/// image read regions of it.
	/// </summary>
	Texture2D uiTexture;

	/// <summary>
	/// Root of everything drawn and hit-tested; Show methods clear it and add only the screens they
	/// need.
	/// </summary>
	GuiPage page;

	GuiElement levelSelectionScreen;

	GuiElement tutorialScreen;

	GuiElement levelScreen;

	GuiElement chooseLevelText;
	/// <summary>
	/// setLevelCrystalProgresses reads an int level ID from each element's UserData, and
	/// ShowLevelStartGui unloads the textures of levelArtifacts only when the array is non-null.
	/// </summary>
	GuiElement[] levelArtifacts;
	GuiElement[] levelArtifactsBorder;
	GuiElement[] levelArtifactTexts;

	GuiElement levelStartScreen;
	GuiElement levelGoalScreen;
	GuiElement levelDeathScreen;
	GuiElement outroScreen;

	GuiElement levelStartArtifact;
	GuiElement levelGoalArtifact;
	GuiElement levelGoalArtifactText;
	GuiElement levelGoalCrystalsText;
	GuiElement levelStartText;
	GuiElement levelUnlockedText;
	GuiElement levelStartCountdownText;
	GuiElement levelStartCrystalsText;
	GuiElement levelDeathText;
	GuiElement outroText;
	GuiElement outroText1;
	GuiElement levelGoalTitle;
	GuiElement levelStartTitle;
	GuiElement leftText;
	GuiElement rightText;
	GuiElement levelDeathTitle;

	GuiElement retryButtonTextDeath;
	GuiElement menuButtonTextDeath;
	GuiElement retryButtonTextWin;
	GuiElement menuButtonTextWin;

	GuiElement levelGoalText;
	GuiElement winButton;
	GuiElement winButtonText;
	GuiElement retryButtonWin;
	GuiElement menuButtonWin;

	/// <summary>
	/// One frame content instance shared by the start, death and goal screens; the Show methods
	/// assign it as their Content.
	/// </summary>
	ScalableTextureGuiContent fullScreenBorder;
	ScalableTextureGuiContent windowScreenBorder;

	/// <summary>
	/// Values cached by the Show methods; levelCrystalsImproved also drives the crystal text
	/// blinking in Update.
	/// </summary>
	int levelCollectedCrystals;
	int levelTotalCrystals;
	float levelFinalProgress;
	float levelTotalLength;
	bool levelCrystalsImproved;

	/// <summary>
	/// Width divided by height at the last layout; Update compares it with the live ratio to detect
	/// a resize.
	/// </summary>
	float aspect;

	/// <summary>
	/// Stays -1 until level_OnClicked accepts a level; the start and goal screens build artifact
	/// paths and text keys from it.
	/// </summary>
	int levelID = -1;

	/// <summary>
	/// Last mouse position in pixels, starting at zero, used to ignore movements of 0.01 pixels or
	/// less.
	/// </summary>
	Vector3 oldMousePos;

	public GuiState State { get { return state; } }

	void Awake()
	{
		// Tries the system language by enum name and falls back to English when loading it returns
		// false.
		if (!Localisation.LoadLanguage(Application.systemLanguage.ToString()))
			Localisation.LoadLanguage("English");

		// Has to follow the language load because the font choice depends on RequiresFallbackFont,
		// and has to precede the text elements because they capture the fonts.
		selectFonts();

		uiTexture = Resources.Load("Tiles" + ResolutionManager.TileResolution + "/UI", typeof(Texture2D)) as Texture2D;

		state = GuiState.Off;

		// Taken before any layout since the square artifact sizes below are derived from it.
		aspect = (float)Screen.width / Screen.height;

		page = new GuiPage();

		// The corners, the edges and the fill are each read from a separate region of uiTexture,
		// given as fractions of the texture; the repeat values set how far a tiled edge or fill
		// runs before it repeats.
		fullScreenBorder = new ScalableTextureGuiContent()
		{
			Texture = uiTexture,
			BorderMaterial = transparentMaterial,
			FillMaterial = opaqueMaterial,
			TexRect = new Rect(0, 0, 1, 1),
		};
		fullScreenBorder.TopLeftCornerPosTex = new Vector2(0.25f, 0.875f);
		fullScreenBorder.TopRightCornerPosTex = new Vector2(0.25f, 0.625f);
		fullScreenBorder.BottomLeftCornerPosTex = new Vector2(0.25f, 0.75f);
		fullScreenBorder.BottomRightCornerPosTex = new Vector2(0.25f, 0.5f);
		fullScreenBorder.BorderVerticalRepeatTex = 0.75f;
		fullScreenBorder.BorderHorizontalRepeatTex = 0.875f;
		fullScreenBorder.BorderSizeTex = 0.125f;
		fullScreenBorder.LeftBorderPosTex = new Vector2(0, 0.25f);
		fullScreenBorder.RightBorderPosTex = new Vector2(0.125f, 0.25f);
		fullScreenBorder.TopBorderPosTex = new Vector2(0, 0.125f);
		fullScreenBorder.BottomBorderPosTex = new Vector2(0, 0f);
		fullScreenBorder.FillPosTex = new Vector2(0.25f, 0.25f);
		fullScreenBorder.FillHorizontalRepeatTex = 0.25f;
		fullScreenBorder.FillVerticalRepeatTex = 0.25f;
		fullScreenBorder.BorderWidth = 0.05f;

		levelSelectionScreen = new GuiElement()
		{
			Name = "LevelSelection",
			PositionRelParent = new Vector2(0.5f, 0.5f),
			SizeRelParent = new Vector2(1, 1),
			AlignmentPointLocal = new Vector2(0.5f, 0.5f),
		};

		tutorialScreen = new GuiElement()
		{
			Name = "TutorialScreen",
			PositionRelParent = new Vector2(0.5f, 0.5f),
			SizeRelParent = new Vector2(1f, 1f),
			AlignmentPointLocal = new Vector2(0.5f, 1f),
		};

		{
			// Each half is 48% of the width, anchored at the left and right edges, leaving a 4%
			// gap; clicking either half ends the tutorial. TexRect's negative height makes the V
			// range run from 1 down to 0.
			GuiElement element = new GuiElement()
			{
				Name = "TutorialLeft",
				PositionRelParent = new Vector2(0f, 0.5f),
				SizeRelParent = new Vector2(0.48f, 1f),
				AlignmentPointLocal = new Vector2(0f, 0.0f),
				Content = new TextureGuiContent()
				{
					BorderMaterial = tutorialMaterial,
					Texture = null,
					TexRect = new Rect(0, 1, 1, -1),
				},
			};
			element.OnClicked += tutorial_OnClicked;
			tutorialScreen.AddChild(element);

			// Occupies the same rectangle as the left image so its centred text labels that half.
			leftText = new GuiElement()
			{
				PositionRelParent = new Vector2(0f, 0.5f),
				SizeRelParent = new Vector2(0.48f, 1f),
				AlignmentPointLocal = new Vector2(0f, 0.0f),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.Middle,
					Text = Localisation.GetLocaText("level/helpSlide"),
					TextSize = 0.06f,
					Color = new Color(0.9f, 0.9f, 0.6f),
				},
			};
			tutorialScreen.AddChild(leftText);
		}

		{
			GuiElement element = new GuiElement()
			{
				Name = "TutorialRight",
				PositionRelParent = new Vector2(1f, 0.5f),
				SizeRelParent = new Vector2(0.48f, 1f),
				AlignmentPointLocal = new Vector2(1f, 0f),
				Content = new TextureGuiContent()
				{
					BorderMaterial = tutorialMaterial,
					Texture = null,
					TexRect = new Rect(0, 1, 1, -1),
				},
			};
			element.OnClicked += tutorial_OnClicked;
			tutorialScreen.AddChild(element);

			rightText = new GuiElement()
			{
				PositionRelParent = new Vector2(1f, 0.5f),
				SizeRelParent = new Vector2(0.48f, 1f),
				AlignmentPointLocal = new Vector2(1f, 0f),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.Middle,
					Text = Localisation.GetLocaText("level/helpJump"),
					TextSize = 0.06f,
					Color = new Color(0.9f, 0.9f, 0.6f),
				},
			};
			tutorialScreen.AddChild(rightText);
		}

		// Sized 75% by 50% of the page; the artifact sizes below depend on this ratio.
		levelStartScreen = new GuiElement()
		{
			Name = "LevelStartSceen",
			PositionRelParent = new Vector2(0.5f, 0.5f),
			SizeRelParent = new Vector2(0.75f, 0.5f),
			AlignmentPointLocal = new Vector2(0.5f, 1f),
		};

		{
			// Placed at 35% across, to the right of the artifact image at 20%.
			levelStartTitle = new GuiElement()
			{
				Name = "LevelStartTitle",
				PositionRelParent = new Vector2(0.35f, 0.84f),
				SizeRelParent = new Vector2(0.6f, 0.3f),
				AlignmentPointLocal = new Vector2(0, 1),
				Content = new TextGuiContent()
				{
					Font = currentFontExtraLarge,
					FontData = currentFontDataExtraLarge,
					Alignments = GuiTextAlignments.Left | GuiTextAlignments.VerticalCenter,
					Text = Localisation.GetLocaText("level/goal"),
					TextSize = 0.5f,
					Color = new Color(0.9f, 0.9f, 0.6f),
				},
			};
			levelStartScreen.AddChild(levelStartTitle);
		}

		{
			levelStartText = new GuiElement()
			{
				PositionRelParent = new Vector2(0.35f, 0.44f),
				SizeRelParent = new Vector2(0.6f, 0.3f),
				AlignmentPointLocal = new Vector2(0, 1),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.Left | GuiTextAlignments.Top,
					Text = string.Empty,
					TextSize = 0.3f,
					Color = new Color(0.6f, 0.4f, 0.5f),
				},
			};
			levelStartScreen.AddChild(levelStartText);
		}

		// The artifact takes 30% of the screen's width, and its relative height is scaled by
		// aspect and the screen's own width-to-height ratio to come out square. At 16:9 the
		// coefficient is 1.778 × (0.75 / 0.5) = 2.667, so the height is 0.8; in page units that is
		// 0.3 × 0.75 × 1.778 = 0.4 wide and 0.8 × 0.5 = 0.4 tall.
		const float levelStartRelWidth = 0.3f;
		float width_height_coeff = aspect * (levelStartScreen.SizeRelParent.x / levelStartScreen.SizeRelParent.y);
		float levelStartRelHeight = levelStartRelWidth * width_height_coeff;
		{
			levelStartArtifact = new GuiElement()
			{
				Name = "ArtifactImage",
				PositionRelParent = new Vector2(0.2f, 0.5f),
				SizeRelParent = new Vector2(levelStartRelWidth, levelStartRelHeight),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
				Content = new TextureGuiContent()
				{
					BorderMaterial = transparentMaterial,
					Texture = null,
					TexRect = new Rect(0, 1, 1, -1),
				},
			};
			levelStartScreen.AddChild(levelStartArtifact);

			// Shares the artifact's rectangle but aligns its text to the top, so the crystal count
			// appears over the top of the image.
			levelStartCrystalsText = new GuiElement()
			{
				Name = "LevelStartScore",
				PositionRelParent = new Vector2(0.2f, 0.5f),
				SizeRelParent = new Vector2(levelStartRelWidth, levelStartRelHeight),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.HorizontalCenter | GuiTextAlignments.Top,
					Text = string.Empty,
					TextSize = 1f,
					Color = Color.white,
				},
			};
			levelStartScreen.AddChild(levelStartCrystalsText);
		}

		{
			// Not attached to levelStartScreen; ShowLevelStartGui adds it to the page directly, so
			// its position is relative to the whole page. SetLevelCountdown replaces the initial
			// text.
			levelStartCountdownText = new GuiElement()
			{
				PositionRelParent = new Vector2(0.5f, 0.75f),
				SizeRelParent = new Vector2(0.5f, 0.5f),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
				Content = new TextGuiContent()
				{
					Font = currentFontExtraLarge,
					FontData = currentFontDataExtraLarge,
					Alignments = GuiTextAlignments.Middle,
					Text = "3",
					TextSize = 0.4f,
					Color = Color.white,
				},
			};
		}

		levelDeathScreen = new GuiElement()
		{
			Name = "LevelDeathScreen",
			PositionRelParent = new Vector2(0.5f, 0.5f),
			SizeRelParent = new Vector2(1f, 1f),
			AlignmentPointLocal = new Vector2(0.5f, 0.5f),
		};

		{
			levelDeathTitle = new GuiElement()
			{
				Name = "LevelDeathTitle",
				PositionRelParent = new Vector2(0.5f, 0.85f),
				SizeRelParent = new Vector2(0.9f, 1f),
				AlignmentPointLocal = new Vector2(0.5f, 1f),
				Content = new TextGuiContent()
				{
					Font = currentFontExtraLarge,
					FontData = currentFontDataExtraLarge,
					Alignments = GuiTextAlignments.HorizontalCenter | GuiTextAlignments.Top,
					Text = Localisation.GetLocaText("level/defeat"),
					TextSize = 0.1f,
					Color = new Color(0.9f, 0.9f, 0.6f),
				},
			};
			levelDeathScreen.AddChild(levelDeathTitle);
		}

		{
			levelDeathText = new GuiElement()
			{
				PositionRelParent = new Vector2(0.5f, 0.55f),
				SizeRelParent = new Vector2(0.8f, 1f),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.Middle,
					Text = string.Empty,
					TextSize = 0.06f,
					Color = new Color(0.6f, 0.4f, 0.5f),
				},
			};
			levelDeathScreen.AddChild(levelDeathText);
		}

		{
			// Retry button of the death screen, on the left at 26%; the goal screen puts retry on
			// the right. TexRect selects the released image, and the mouse handlers swap it for
			// the pressed one.
			GuiElement element = new GuiElement()
			{
				Content = new TextureGuiContent()
				{
					Texture = uiTexture,
					BorderMaterial = transparentMaterial,
					TexRect = new Rect(0.4f, 1, 0.6f, -0.25f),
				},
				PositionRelParent = new Vector2(0.26f, 0.23f),
				SizeRelParent = new Vector2(0.4f, 0.25f),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
			};
			element.OnMouseDown += button_OnMouseDown;
			element.OnMouseUp += button_OnMouseUp;
			element.OnClicked += retry_OnClicked;
			levelDeathScreen.AddChild(element);

			// A separate element laid over the button's centre with a smaller size, holding the
			// label.
			retryButtonTextDeath = new GuiElement()
			{
				PositionRelParent = new Vector2(0.26f, 0.23f),
				SizeRelParent = new Vector2(0.3f, 0.2f),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.Middle,
					Text = Localisation.GetLocaText("level/retry"),
					TextSize = 0.3f,
					Color = new Color(0.6f, 0.4f, 0.5f),
				},
			};
			levelDeathScreen.AddChild(retryButtonTextDeath);
		}

		{
			// Menu button of the death screen, on the right at 74%.
			GuiElement element = new GuiElement()
			{
				Content = new TextureGuiContent()
				{
					Texture = uiTexture,
					BorderMaterial = transparentMaterial,
					TexRect = new Rect(0.4f, 1, 0.6f, -0.25f),
				},
				PositionRelParent = new Vector2(0.74f, 0.23f),
				SizeRelParent = new Vector2(0.4f, 0.25f),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
			};
			element.OnMouseDown += button_OnMouseDown;
			element.OnMouseUp += button_OnMouseUp;
			element.OnClicked += menu_OnClicked;
			levelDeathScreen.AddChild(element);

			menuButtonTextDeath = new GuiElement()
			{
				PositionRelParent = new Vector2(0.74f, 0.23f),
				SizeRelParent = new Vector2(0.3f, 0.2f),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.Middle,
					Text = Localisation.GetLocaText("level/menu"),
					TextSize = 0.3f,
					Color = new Color(0.6f, 0.4f, 0.5f),
				},
			};
			levelDeathScreen.AddChild(menuButtonTextDeath);
		}

		levelGoalScreen = new GuiElement()
		{
			Name = "LevelGoalScreen",
			PositionRelParent = new Vector2(0.5f, 0.5f),
			SizeRelParent = new Vector2(1f, 1f),
			AlignmentPointLocal = new Vector2(0.5f, 0.5f),
		};

		{
			// Uses the extra-large font at half the element height.
			levelGoalTitle = new GuiElement()
			{
				Name = "LevelGoalTitle",
				PositionRelParent = new Vector2(0.5f, 0.95f),
				SizeRelParent = new Vector2(1f, 0.2f),
				AlignmentPointLocal = new Vector2(0.5f, 1f),
				Content = new TextGuiContent()
				{
					Font = currentFontExtraLarge,
					FontData = currentFontDataExtraLarge,
					Alignments = GuiTextAlignments.Middle,
					Text = Localisation.GetLocaText("level/success"),
					TextSize = 0.5f,
					Color = new Color(0.9f, 0.9f, 0.6f),
				},
			};
			levelGoalScreen.AddChild(levelGoalTitle);
		}

		{
			levelGoalText = new GuiElement()
			{
				PositionRelParent = new Vector2(0.275f, 0.7f),
				SizeRelParent = new Vector2(0.7f, 0.1f),
				AlignmentPointLocal = new Vector2(0.0f, 0.5f),
				Content = new TextGuiContent()
				{
					Font = currentFontExtraLarge,
					FontData = currentFontDataExtraLarge,
					Alignments = GuiTextAlignments.Left | GuiTextAlignments.Top,
					Text = Localisation.GetLocaText("level/goalReached"),
					TextSize = 0.85f,
					Color = new Color(0.9f, 0.9f, 0.6f),
				},
			};
			levelGoalScreen.AddChild(levelGoalText);
		}

		{
			// The artifact name text; ShowLevelGoalGui replaces the placeholder text with the
			// localised name.
			levelGoalArtifactText = new GuiElement()
			{
				PositionRelParent = new Vector2(0.275f, 0.475f),
				SizeRelParent = new Vector2(0.7f, 0.2f),
				AlignmentPointLocal = new Vector2(0.0f, 0.5f),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.Left | GuiTextAlignments.Top,
					Text = "ARTIFACT",
					TextSize = 0.3f,
					Color = new Color(0.6f, 0.4f, 0.5f),
				},
			};
			levelGoalScreen.AddChild(levelGoalArtifactText);

			// Anchored by its top edge just below the artifact name. ShowLevelGoalGui empties it
			// when no level is unlocked.
			levelUnlockedText = new GuiElement()
			{
				PositionRelParent = new Vector2(0.275f, 0.45f),
				SizeRelParent = new Vector2(0.65f, 0.1f),
				AlignmentPointLocal = new Vector2(0.0f, 1.0f),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.Left | GuiTextAlignments.Top,
					Text = "UNLOCKED",
					TextSize = 0.5f,
					Color = new Color(0.6f, 0.4f, 0.5f),
				},
			};
			levelGoalScreen.AddChild(levelUnlockedText);
		}

		// The goal screen is full size, so the coefficient equals aspect. At 16:9, a width of 0.2
		// gets a height of 0.2 × 1.778 = 0.356, and both come to 0.356 of the screen height.
		width_height_coeff = aspect * (levelGoalScreen.SizeRelParent.x / levelGoalScreen.SizeRelParent.y);
		{
			levelGoalArtifact = new GuiElement()
			{
				Name = "GoalArtifactImage",
				PositionRelParent = new Vector2(0.175f, 0.6f),
				SizeRelParent = new Vector2(0.2f, 0.2f * width_height_coeff),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
				Content = new TextureGuiContent()
				{
					BorderMaterial = transparentMaterial,
					Texture = null,
					TexRect = new Rect(0, 1, 1, -1),
				},
			};
			levelGoalScreen.AddChild(levelGoalArtifact);

			levelGoalCrystalsText = new GuiElement()
			{
				Name = "GoalCrystalsText",
				PositionRelParent = new Vector2(0.175f, 0.55f),
				SizeRelParent = new Vector2(0.2f, 0.2f * width_height_coeff),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.HorizontalCenter | GuiTextAlignments.Top,
					Text = string.Empty,
					TextSize = 1f,
					Color = Color.white,
				},
			};
			levelGoalScreen.AddChild(levelGoalCrystalsText);
		}

		{
			// Retry on the goal screen sits on the right at 74%, the reverse of the death screen;
			// it is kept in a field so ShowLevelGoalGui can hide it.
			retryButtonWin = new GuiElement()
			{
				Content = new TextureGuiContent()
				{
					Texture = uiTexture,
					BorderMaterial = transparentMaterial,
					TexRect = new Rect(0.4f, 1, 0.6f, -0.25f),
				},
				PositionRelParent = new Vector2(0.74f, 0.23f),
				SizeRelParent = new Vector2(0.4f, 0.25f),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
			};
			retryButtonWin.OnMouseDown += button_OnMouseDown;
			retryButtonWin.OnMouseUp += button_OnMouseUp;
			retryButtonWin.OnClicked += retry_OnClicked;
			levelGoalScreen.AddChild(retryButtonWin);

			retryButtonTextWin = new GuiElement()
			{
				PositionRelParent = new Vector2(0.74f, 0.23f),
				SizeRelParent = new Vector2(0.3f, 0.2f),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.Middle,
					Text = Localisation.GetLocaText("level/retry"),
					TextSize = 0.3f,
					Color = new Color(0.6f, 0.4f, 0.5f),
				},
			};
			levelGoalScreen.AddChild(retryButtonTextWin);
		}

		{
			menuButtonWin = new GuiElement()
			{
				Content = new TextureGuiContent()
				{
					Texture = uiTexture,
					BorderMaterial = transparentMaterial,
					TexRect = new Rect(0.4f, 1, 0.6f, -0.25f),
				},
				PositionRelParent = new Vector2(0.26f, 0.23f),
				SizeRelParent = new Vector2(0.4f, 0.25f),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
			};
			menuButtonWin.OnMouseDown += button_OnMouseDown;
			menuButtonWin.OnMouseUp += button_OnMouseUp;
			menuButtonWin.OnClicked += menu_OnClicked;
			levelGoalScreen.AddChild(menuButtonWin);

			menuButtonTextWin = new GuiElement()
			{
				PositionRelParent = new Vector2(0.26f, 0.23f),
				SizeRelParent = new Vector2(0.3f, 0.2f),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.Middle,
					Text = Localisation.GetLocaText("level/menu"),
					TextSize = 0.3f,
					Color = new Color(0.6f, 0.4f, 0.5f),
				},
			};
			levelGoalScreen.AddChild(menuButtonTextWin);
		}

		{
			// Hidden at first; ShowLevelGoalGui shows it and its label instead of retry and menu
			// after the final level.
			winButton = new GuiElement()
			{
				Content = new TextureGuiContent()
				{
					Texture = uiTexture,
					BorderMaterial = transparentMaterial,
					TexRect = new Rect(0.4f, 1, 0.6f, -0.25f),
				},
				PositionRelParent = new Vector2(0.5f, 0.2f),
				SizeRelParent = new Vector2(0.5f, 0.2f),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
			};
			winButton.OnMouseDown += button_OnMouseDown;
			winButton.OnMouseUp += button_OnMouseUp;
			winButton.OnClicked += winButton_OnClicked;
			winButton.Visible = false;
			levelGoalScreen.AddChild(winButton);

			winButtonText = new GuiElement()
			{
				PositionRelParent = new Vector2(0.5f, 0.2f),
				SizeRelParent = new Vector2(0.3f, 0.2f),
				AlignmentPointLocal = new Vector2(0.5f, 0.5f),
				Content = new TextGuiContent()
				{
					Font = currentFontLarge,
					FontData = currentFontDataLarge,
					Alignments = GuiTextAlignments.Middle,
					Text = Localisation.GetLocaText("level/continue"),
					TextSize = 0.3f,
					Color = new Color(0.6f, 0.4f, 0.5f),
				},
			};
			levelGoalScreen.AddChild(winButtonText);
		}

		// outro

		outroScreen = new GuiElement()
		{
			Name = "Outro",
			PositionRelParent = new Vector2(0.5f, 0.5f),
			SizeRelParent = new Vector2(1f, 1f),
			AlignmentPointLocal = new Vector2(0.5f, 0.5f),
			Content = new TextureGuiContent()
			{
				BorderMaterial = opaqueMaterial,
				Texture = null,
				TexRect = new Rect(0, 1, 1, -1),
			},
		};

		// Clickable, but gameend_OnClicked raises OnOutroClicked only while this text is
		// non-empty.
		outroText = new GuiElement()
		{
			PositionRelParent = new Vector2(0.5f, 0.5f),
			SizeRelParent = new Vector2(0.9f, 1f),
			AlignmentPointLocal = new Vector2(0.5f, 0.5f),
			Content = new TextGuiContent()
			{
				Font = currentFontLarge,
				FontData = currentFontDataLarge,
				Alignments = GuiTextAlignments.Middle,
				Text = Localisation.GetLocaText("game/gameOver2"),
				TextSize = 0.08f,
				Color = Color.white,
			},
		};
		outroText.OnClicked += gameend_OnClicked;
		outroScreen.AddChild(outroText);

		// Placed in the same rectangle as outroText but aligned bottom-left, so both texts can
		// show at once.
		outroText1 = new GuiElement()
		{
			PositionRelParent = new Vector2(0.5f, 0.5f),
			SizeRelParent = new Vector2(0.9f, 1f),
			AlignmentPointLocal = new Vector2(0.5f, 0.5f),
			Content = new TextGuiContent()
			{
				Font = currentFontLarge,
				FontData = currentFontDataLarge,
				Alignments = GuiTextAlignments.Left | GuiTextAlignments.Bottom,
				Text = Localisation.GetLocaText("game/gameOver1"),
				TextSize = 0.05f,
				Color = new Color(0.9f, 0.9f, 0.6f),
			},
		};

		outroScreen.AddChild(outroText1);

		// An empty full-size container; during play the readouts come from the TextMeshPro fields.
		levelScreen = new GuiElement
		{
			PositionRelParent = new Vector2(0.5f, 0.5f),
			SizeRelParent = new Vector2(1f, 1f),
			AlignmentPointLocal = new Vector2(0.5f, 0.5f),
		};

		// Runs last because it resizes elements created above and asks the page to lay out again.
		onAspectChanged();
	}

	void Update()
	{
		// handle aspect ratio changes
		if (Mathf.Abs(aspect - ((float)Screen.width / Screen.height)) > 0.001f)
		{
			onAspectChanged();
		}

		// Divides by the screen size to get 0..1 coordinates, the same space Render sets up with
		// GL.LoadOrtho.
		float mouseX = Input.mousePosition.x / Screen.width;
		float mouseY = Input.mousePosition.y / Screen.height;
		Vector3 mouse = new Vector3(mouseX, mouseY, 0f);
		// Compares raw pixel positions; the page only hears about moves beyond 0.01 pixels.
		if ((Input.mousePosition - oldMousePos).magnitude > 0.01f)
		{
			oldMousePos = Input.mousePosition;
			page.HandleMouseMove(mouse);
		}

		// Checks mouse buttons 0 to 2; when a button goes down and up in the same frame, the down
		// is forwarded first.
		for (int btn = 0; btn < 3; ++btn)
		{
			if (Input.GetMouseButtonDown(btn))
				page.HandleMouseDown(btn, mouse);
			if (Input.GetMouseButtonUp(btn))
				page.HandleMouseUp(btn, mouse);
		}

		// (int)(Time.time * 2) % 2 changes every half second, so at 0.3 s the text is visible and
		// at 0.7 s it is hidden.
		if (levelCrystalsImproved)
			levelGoalCrystalsText.Visible = ((int)(Time.time * 2)) % 2 == 0;
		else
			levelGoalCrystalsText.Visible = true;
	}

	public void Render()
	{
		// Saves the caller's matrices, then maps 0..1 to the screen for the page's drawing, and
		// restores the matrices afterwards.
		GL.PushMatrix();
		GL.LoadOrtho();

		page.Draw();

		GL.PopMatrix();
	}

	/// <summary>
	/// Loads both sizes from one family so the 40 and 80 assets always come from the same set.
	/// </summary>
	void selectFonts()
	{
		if (Localisation.RequiresFallbackFont)
		{
			currentFontLarge = (Font)Resources.Load("Fonts/fallback40", typeof(Font));
			currentFontDataLarge = (FontData)Resources.Load("Fonts/fallback40Data", typeof(FontData));
			currentFontExtraLarge = (Font)Resources.Load("Fonts/fallback80", typeof(Font));
			currentFontDataExtraLarge = (FontData)Resources.Load("Fonts/fallback80Data", typeof(FontData));
		}
		else
		{
			currentFontLarge = (Font)Resources.Load("Fonts/standard40", typeof(Font));
			currentFontDataLarge = (FontData)Resources.Load("Fonts/standard40Data", typeof(FontData));
			currentFontExtraLarge = (Font)Resources.Load("Fonts/standard80", typeof(Font));
			currentFontDataExtraLarge = (FontData)Resources.Load("Fonts/standard80Data", typeof(FontData));
		}
	}

	void onAspectChanged()
	{
		// Storing the new ratio stops Update from detecting the same change again.
		aspect = (float)Screen.width / Screen.height;

		int lvlCount = LevelLogic.LevelCount;
		float lvlSpacing = -0.7f / (lvlCount / 5);
		float firstLvlX = 0.45f - ((lvlCount / 5) - 1) * 0.5f * lvlSpacing;

		float deathOverlayRelWidth = 0.12f;
		float deathOverlayAbsWidth = Mathf.Min(deathOverlayRelWidth * aspect, 0.2f);
		deathOverlayRelWidth = deathOverlayAbsWidth / aspect;

		// Keeps the artifact images and the crystal texts over them square for the new aspect, as
		// Awake lays them out.
		float width_height_coeff = aspect * (levelStartScreen.SizeRelParent.x / levelStartScreen.SizeRelParent.y);
		levelStartArtifact.SizeRelParent.y = levelStartArtifact.SizeRelParent.x * width_height_coeff;
		levelStartCrystalsText.SizeRelParent.y = levelStartCrystalsText.SizeRelParent.x * width_height_coeff;
		width_height_coeff = aspect * (levelGoalScreen.SizeRelParent.x / levelGoalScreen.SizeRelParent.y);
		levelGoalArtifact.SizeRelParent.y = levelGoalArtifact.SizeRelParent.x * width_height_coeff;
		levelGoalCrystalsText.SizeRelParent.y = levelGoalCrystalsText.SizeRelParent.x * width_height_coeff;

		// Lets the page recompute its layout from the changed relative sizes.
		page.OnScreenResolutionChanged();
	}

	/// <summary>
	/// Writes the collected/total crystal text for each level element, reading the level ID by
	/// unboxing UserData, so a non-int value throws. Levels with zero crystals keep their old text,
	/// and a complete collection is tinted gold.
	/// </summary>
	void setLevelCrystalProgresses()
	{
		foreach (GuiElement element in levelArtifactTexts)
		{
			int levelID = (int)element.UserData;
			int collected = PlayerData.GetCollectedCrystalsForLevel(levelID);
			int total = PlayerData.GetTotalCrystalsForLevel(levelID);
			if (total > 0)
			{
				(element.Content as TextGuiContent).Text =
					Localisation.GetLocaText("level/finalCrystals",
					new Placeholder() { Name = "%collected%", Value = collected.ToString() },
					new Placeholder() { Name = "%total%", Value = total.ToString() });
				(element.Content as TextGuiContent).Color =
					collected == total ? new Color(0.9f, 0.9f, 0.6f) : Color.white;
			}
		}
	}

	/// <summary>
	/// Sets the state first, then lets the coroutine show the outro in two steps.
	/// </summary>
	public void ShowOutroGui()
	{
		state = GuiState.Outro;
		StartCoroutine(outroGuiCoroutine());
	}

	/// <summary>
	/// Shows the outro image without text, then after 4 seconds adds the text, which also enables
	/// clicking through.
	/// </summary>
	IEnumerator outroGuiCoroutine()
	{
		showOutroGuiStep(false);
		yield return new WaitForSeconds(4f);
		showOutroGuiStep(true);
	}

	/// <summary>
	/// Loads the end-screen texture from the resolution folder each time it runs and replaces
	/// everything on the page with the outro.
	/// </summary>
	void showOutroGuiStep(bool showOutroText)
	{
		(outroScreen.Content as TextureGuiContent).Texture = Resources.Load("Tiles" + ResolutionManager.TileResolution + "/endscreen") as Texture2D;
		if (showOutroText)
			(outroText.Content as TextGuiContent).Text = Localisation.GetLocaText("game/gameOver2");
		else
			(outroText.Content as TextGuiContent).Text = string.Empty;

		page.RemoveAllChildren();
		page.AddChild(outroScreen);
	}

	public void ShowLevelSelectionGui()
	{
	}

	/// <summary>
	/// Resets levelCrystalsImproved so the crystal text stops blinking from a previous goal screen.
	/// </summary>
	public void ShowLevelStartGui(int collectedCrystals, int totalCrystals)
	{
		state = GuiState.LevelStart;
		levelCollectedCrystals = collectedCrystals;
		levelTotalCrystals = totalCrystals;
		levelCrystalsImproved = false;

		if (levelArtifacts != null)
		{
			foreach (GuiElement element in levelArtifacts)
			{
				Resources.UnloadAsset((element.Content as TextureGuiContent).Texture);
			}
		}

		levelStartScreen.Content = fullScreenBorder;
		// A level below PlayerData.PlayerLevel shows its own artifact and the current level shows
		// the fragezeichen image; for a higher level the texture is left as it was.
		if (levelID < PlayerData.PlayerLevel)
		{
			(levelStartArtifact.Content as TextureGuiContent).Texture = Resources.Load("Artifacts" + ResolutionManager.ArtifactResolution + "/" + levelID) as Texture2D;
		}
		else if (levelID == PlayerData.PlayerLevel)
		{
			(levelStartArtifact.Content as TextureGuiContent).Texture = Resources.Load("Artifacts" + ResolutionManager.ArtifactResolution + "/fragezeichen") as Texture2D;
		}
		(levelStartText.Content as TextGuiContent).Text = Localisation.GetLocaText("artifact/" + levelID);
		(levelStartCrystalsText.Content as TextGuiContent).Text = Localisation.GetLocaText("level/finalCrystals",
			new Placeholder() { Name = "%collected%", Value = levelCollectedCrystals.ToString() },
			new Placeholder() { Name = "%total%", Value = levelTotalCrystals.ToString() });

		// The countdown is added after the screen, as a direct child of the page.
		page.RemoveAllChildren();
		page.AddChild(levelStartScreen);
		page.AddChild(levelStartCountdownText);
	}

	/// <summary>
	/// Only Overran and Falling change the title; any other death type keeps the title that was
	/// last set.
	/// </summary>
	public void ShowLevelDeathGui(float progress, float total, PlayerDeathType type)
	{
		state = GuiState.LevelDeath;
		levelFinalProgress = progress;
		levelTotalLength = total;

		levelDeathScreen.Content = fullScreenBorder;
		switch (type)
		{
			case PlayerDeathType.Overran:
				(levelDeathTitle.Content as TextGuiContent).Text = Localisation.GetLocaText("level/defeat");
				break;
			case PlayerDeathType.Falling:
				(levelDeathTitle.Content as TextGuiContent).Text = Localisation.GetLocaText("level/fall");
				break;
		}

		(levelDeathText.Content as TextGuiContent).Text =
			Localisation.GetLocaText("level/finalProgress",
			new Placeholder() { Name = "%meters%", Value = ((int)levelFinalProgress).ToString() },
			new Placeholder() { Name = "%total%", Value = ((int)levelTotalLength).ToString() });

		page.RemoveAllChildren();
		page.AddChild(levelDeathScreen);
	}

	/// <summary>
	/// crystalsImproved makes Update blink the crystal text; wasFinalLevel swaps the retry and menu
	/// buttons for the single continue button.
	/// </summary>
	public void ShowLevelGoalGui(int collectedCrystals, int totalCrystals, bool crystalsImproved,
		bool showLevelUnlock, bool wasFinalLevel)
	{
		state = GuiState.LevelGoal;
		levelCollectedCrystals = collectedCrystals;
		levelTotalCrystals = totalCrystals;
		levelCrystalsImproved = crystalsImproved;

		(levelGoalCrystalsText.Content as TextGuiContent).Text =
			Localisation.GetLocaText("level/finalCrystals",
			new Placeholder() { Name = "%collected%", Value = levelCollectedCrystals.ToString() },
			new Placeholder() { Name = "%total%", Value = levelTotalCrystals.ToString() });
		(levelGoalCrystalsText.Content as TextGuiContent).Color =
			levelCollectedCrystals == levelTotalCrystals ? new Color(0.9f, 0.9f, 0.6f) : Color.white;
		
		levelGoalScreen.Content = fullScreenBorder;
		(levelGoalArtifact.Content as TextureGuiContent).Texture = Resources.Load("Artifacts" + ResolutionManager.ArtifactResolution + "/" + levelID) as Texture2D;
		(levelGoalArtifactText.Content as TextGuiContent).Text = Localisation.GetLocaText("artifact/" + levelID);
		// The unlocked level number is levelID + 1, so finishing level 3 reports level 4.
		if (showLevelUnlock)
		{
			(levelUnlockedText.Content as TextGuiContent).Text =
				Localisation.GetLocaText("level/levelUnlocked",
				new Placeholder() { Name = "%level%", Value = "" + (levelID + 1) });
		}
		else
		{
			(levelUnlockedText.Content as TextGuiContent).Text = string.Empty;
		}

		// Each button and its label are toggled as a pair because the labels are separate
		// elements.
		if (wasFinalLevel)
		{
			retryButtonWin.Visible = false;
			menuButtonWin.Visible = false;
			winButton.Visible = true;

			retryButtonTextWin.Visible = false;
			menuButtonTextWin.Visible = false;
			winButtonText.Visible = true;
		}
		else
		{
			retryButtonWin.Visible = true;
			menuButtonWin.Visible = true;
			winButton.Visible = false;

			retryButtonTextWin.Visible = true;
			menuButtonTextWin.Visible = true;
			winButtonText.Visible = false;
		}

		page.RemoveAllChildren();
		page.AddChild(levelGoalScreen);
	}

	public void ShowTutorialGui()
	{
		state = GuiState.Tutorial;
		page.RemoveAllChildren();
		page.AddChild(tutorialScreen);
	}

	/// <summary>
	/// Shows the empty level container, leaving the screen clear during play.
	/// </summary>
	public void ShowLevelGui()
	{
		state = GuiState.Level;
		page.RemoveAllChildren();
		page.AddChild(levelScreen);
	}

	/// <summary>
	/// Moves the texture window down a quarter of the atlas to the pressed image; the sender must
	/// carry TextureGuiContent or the cast yields null and the assignment throws.
	/// </summary>
	void button_OnMouseDown(GuiElement sender, int button, Vector3 localPos, bool down)
	{
		(sender.Content as TextureGuiContent).TexRect = new Rect(0.4f, .75f, 0.6f, -.25f);
	}

	/// <summary>
	/// Restores the released image that Awake set for every button.
	/// </summary>
	void button_OnMouseUp(GuiElement sender, int button, Vector3 localPos, bool down)
	{
		(sender.Content as TextureGuiContent).TexRect = new Rect(0.4f, 1, 0.6f, -.25f);
	}

	void tutorial_OnClicked(GuiElement sender, int button, Vector3 localPos, bool down)
	{
		// Checks for subscribers before raising; the event args are always null.
		if (OnTutorialFinished != null)
			OnTutorialFinished(this, null);
	}

	void retry_OnClicked(GuiElement sender, int button, Vector3 localPos, bool down)
	{
		if (OnRetryButtonClicked != null)
			OnRetryButtonClicked(this, null);
	}

	void menu_OnClicked(GuiElement sender, int button, Vector3 localPos, bool down)
	{
		if (OnMenuButtonClicked != null)
			OnMenuButtonClicked(this, null);
	}

	void winButton_OnClicked(GuiElement sender, int button, Vector3 localPos, bool down)
	{
		if (OnWinButtonClicked != null)
			OnWinButtonClicked(this, null);
	}

	void gameend_OnClicked(GuiElement sender, int button, Vector3 localPos, bool down)
	{
		// The outro text is empty during the first 4 seconds, so clicks before it appears do
		// nothing.
		if (!string.IsNullOrEmpty((outroText.Content as TextGuiContent).Text) && OnOutroClicked != null)
			OnOutroClicked(this, null);
	}

	void level_OnClicked(GuiElement sender, int button, Vector3 localPos, bool down)
	{
		// Without a subscriber the click is ignored and levelID stays unchanged.
		if (OnLevelSelected != null)
		{
			int selectedLevelID = (int)sender.UserData;
			// A level is accepted when it is at or below the player's level, or when locking is
			// off; only then are levelID and the event updated.
			if (doNotLockLevels || selectedLevelID <= PlayerData.PlayerLevel)
			{
				levelID = selectedLevelID;
				OnLevelSelected(selectedLevelID);
			}
		}
	}

	void adDebugButton_OnClicked(GuiElement sender, int button, Vector3 localPos, bool down)
	{
	}

	/// <summary>
	/// Maps 0..1 to the digits 1..3, truncated: 1.0 gives 3.999, shown as 3; 0.5 gives 2.4995,
	/// shown as 2; 0 gives 1.
	/// </summary>
	public void SetLevelCountdown(float to)
	{
		int val = (int)(to * 2.9990f + 1f);
		(levelStartCountdownText.Content as TextGuiContent).Text = val.ToString();
	}

	public void SetLevelProgress(float progress, float total)
	{
		// Negative progress is shown as 0, and both values are truncated to whole metres.
		progress = Mathf.Max(progress, 0);
		levelProgressText.text = Localisation.GetLocaText("level/progress", new Placeholder() { Name = "%meters%", Value = ((int)progress).ToString() }, new Placeholder() { Name = "%total%", Value = ((int)total).ToString() });
	}

	public void SetLevelCrystalCount(int collected, int ofTotal)
	{
		// The ": " prefix is placed before the localised crystal count.
		crystalCountText.text = ": " + Localisation.GetLocaText("level/crystals", new Placeholder() { Name = "%collected%", Value = collected.ToString() }, new Placeholder() { Name = "%total%", Value = ofTotal.ToString() });
	}
}
