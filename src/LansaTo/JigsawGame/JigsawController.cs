/*
 * Runs one jigsaw round. Choosing a theme starts an asynchronous illustration load; once it
 * arrives, a random picture is mapped onto pieces taken from a pre-placed pool, each piece gets
 * four edge masks that interlock with its neighbours, and the pieces are scattered and tagged so
 * each can find its slot. The grid starts at 2 by 2 and every restart grows both sides by one, up
 * to 5 by 5. EndGame and ReSelectTheme both return used pieces to the pool by resetting and hiding
 * them. The back button leaves a running round for the theme window, or leaves the game when no
 * round is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace LansaTo.JigsawGame
{
	public class JigsawController : MonoBehaviour
	{
		public enum GameThemes : byte
		{
			None,
			BananasDePijamas,
			PP,
			BobZoom,
			BruxinhaCatarina,
			GalinhaPintadinha,
			GrandesPequeninos,
			GrandesPequeninosBabies,
			HelloKitty,
			Larva,
			Mika,
			Oppakeki,
			Pequerruchos,
			PalavraCantada,
			Smilinguido,
			TresPalavrinhas,
			Random,
			RandomAll,
		}

		/// <summary>
		/// Width of one cell before scaling, in world units; the 0.1665 used in BuildPieces is half
		/// of it, which centres grids with an even count.
		/// </summary>
		private const float PIECE_SIZE = 0.333f;

		private const string SHADER_MAIN_TEXTURE = "_MainTex";

		private const string SHADER_COLOR = "_Color";

		/// <summary>
		/// Shader slots for the four edge masks: _Mask mirrors the previous row's rightConnector
		/// choice, _Mask2 sets this cell's rightConnector, _Mask3 sets its topConnector, and _Mask4
		/// mirrors the previous column's topConnector.
		/// </summary>
		private const string SHADER_MASK01 = "_Mask";

		private const string SHADER_MASK02 = "_Mask2";

		private const string SHADER_MASK03 = "_Mask3";

		private const string SHADER_MASK04 = "_Mask4";

		/// <summary>
		/// Prefix for per-piece tags; the n-th piece in piecesList is tagged A followed by n, and
		/// Piece only snaps onto a collider carrying the same tag.
		/// </summary>
		private const string TAG_A = "A";

		[SerializeField] private GameObject allPiecesContainer;
		/// <summary>
		/// Pool of every Piece under the container, in hierarchy order; BuildPieces takes the first
		/// cols*rows entries, so the container must hold at least 25 pieces for a 5 by 5 grid.
		/// </summary>
		List<Piece> allPiecesList = new List<Piece>();

		/// <summary>
		/// Filled by the asset bundle loader callback in SetCurrentTheme; stays null until the
		/// first load completes.
		/// </summary>
		private List<Texture2D> _sprites;

		private Texture2D mainTexture;

		[SerializeField] private GameObject selectionWindow;
		[SerializeField] private VictoryCanvasController _victoryWindow;

		/// <summary>
		/// Grid size; it starts at 2 by 2 and is only changed by RestartGame, which caps it at 5.
		/// ReSelectTheme does not reset it, so a new theme keeps the current size.
		/// </summary>
		private int cols = 2;
		private int rows = 2;

		private Rect leftSpawnArea = new Rect(new Vector2(-0.8f, -0.75f), new Vector2(-1.1f, 1.3f));
		private Rect rightSpawnArea = new Rect(new Vector2(0.6f, 0.6f), new Vector2(1.5f, -1.3f));

		[SerializeField] private GameObject buttonBack;

		[SerializeField] private GridController controller;

		[SerializeField] private Texture2D connector;

		[SerializeField] private Texture2D invertedConnector;

		[SerializeField] private Texture2D wallRound;

		[SerializeField] private Texture2D wallFlat;

		/// <summary>
		/// Pieces active in the current round, in build order; this order decides each piece's tag,
		/// and EndGame and ReSelectTheme empty the list.
		/// </summary>
		private List<Piece> piecesList = new List<Piece>();

		[SerializeField] private GameObject pieceCamera;

		/// <summary>
		/// Indexed [row, col]; filled by BuildPieces and handed to the grid controller.
		/// </summary>
		private Renderer[,] pieceRenderers;

		/// <summary>
		/// Per-cell connector choices kept so the neighbouring cell can take the opposite shape on
		/// the shared edge.
		/// </summary>
		private bool[,] topConnector;

		private bool[,] rightConnector;

		private GameThemes currentTheme = GameThemes.Random;

		/// <summary>
		/// True from InitGame until EndGame or ReSelectTheme; decides whether back returns to theme
		/// selection or leaves the game.
		/// </summary>
		private bool _isInGame;

		#region Init
		/// <summary>
		/// Hides every pooled piece so none shows until a round builds it.
		/// </summary>
		private void Awake()
		{
			allPiecesList = allPiecesContainer.GetComponentsInChildren<Piece>().ToList();

			allPiecesList.ForEach(piece =>
			{
				piece.gameObject.SetActive(false);
			});
		}

		private void Start()
		{
			// Paired with the removal in OnDestroy, so a destroyed controller no longer receives
			// back presses.
			BackButtonInput.OnBackButtonDown += OnBackButtonPressed;

			ReSelectTheme();
		}

		private void OnDestroy()
		{
			BackButtonInput.OnBackButtonDown -= OnBackButtonPressed;
		}

		private void OnBackButtonPressed()
		{
			// While the victory window is open, the hardware back button is ignored.
			if (_victoryWindow.IsOpen)
				return;

			OnBackButtonClick();
		}

		/// <summary>
		/// Order matters: the arrays must be sized for the current rows and cols before BuildPieces
		/// writes into them, and mainTexture must be chosen before BuildPieces puts it into the
		/// property blocks.
		/// </summary>
		private void InitGame()
		{
			pieceCamera.SetActive(true);

			_victoryWindow.Close();

			pieceRenderers = new Renderer[rows, cols];

			topConnector = new bool[rows, cols];

			rightConnector = new bool[rows, cols];

			SetIllustration();

			BuildPieces();

			controller.BuildBackground(piecesList, cols, rows, pieceRenderers);

			_isInGame = true;
		}

		private void SetIllustration()
		{
			List<Texture2D> illustrations = GetIllustrations();
			// Integer Random.Range excludes the upper bound, so the index runs from 0 to Count-1.
			int randomNumber = UnityEngine.Random.Range(0, illustrations.Count);

			mainTexture = illustrations[randomNumber];

			controller.jController = this;
		}

		/// <summary>
		/// Returns whatever list the last load put in _sprites, whatever the theme; the theme name
		/// is only passed on for the log line.
		/// </summary>
		public List<Texture2D> GetIllustrations()
		{
			string illustrationName = currentTheme.ToString();
			bool isRandom = currentTheme == GameThemes.RandomAll;

			return GetIllustrationList(illustrationName, isRandom);
		}

		private List<Texture2D> GetIllustrationList(string selectedIllustration, bool isRandomAll)
		{
			Debug.LogFormat("#JIGSAW-GAME# {0} selected", selectedIllustration);

			return _sprites;
		}

		/// <summary>
		/// Runs three passes: place and UV-map each piece, give each piece edge masks so neighbours
		/// interlock, then scatter and tag the pieces.
		/// </summary>
		private void BuildPieces()
		{
			// Scale depends on grid size: 3 for 2 by 2, 2 for 3 by 3 and 4 by 4, and 1.5 for 5 by
			// 5.
			float finalScale = 1;
			if (cols == 2 && rows == 2)
				finalScale = 3;

			if (cols == 3 && rows == 3)
				finalScale = 2;

			if (cols == 4 && rows == 4)
				finalScale = 2;

			if (cols == 5 && rows == 5)
				finalScale = 1.5f;

			Vector3 startPosition = Vector3.zero;

			// Puts the first cell so the grid is centred on the origin. For cols 2 at scale 3 this
			// gives -0.4995, which is half a scaled cell (0.999) left of centre; for cols 3 at
			// scale 2 it gives -0.666, one full scaled cell left.
			startPosition.x = cols % 2 == 0 ? -((0.1665f * finalScale) + (PIECE_SIZE * finalScale) * (cols / 2 - 1)) : -((PIECE_SIZE * finalScale) * (cols - 1) / 2.0f);
			startPosition.y = rows % 2 == 0 ? -((0.1665f * finalScale) + (PIECE_SIZE * finalScale) * (rows / 2 - 1)) : -((PIECE_SIZE * finalScale) * (rows - 1) / 2.0f);

			float restartX = startPosition.x;

			float uOffset = 1f / cols;
			float vOffset = 1f / rows;

			int allPiecesIndex = 0;
			// Pieces are taken in sequence with the column outer and the row inner, so pool entry
			// k lands at row k % rows and column k / rows.
			for (int colIndex = 0; colIndex < cols; colIndex++)
			{
				for (int rowIndex = 0; rowIndex < rows; rowIndex++)
				{
					Piece currentPiece = allPiecesList[allPiecesIndex];
					allPiecesIndex++;

					currentPiece.transform.position = startPosition;
					currentPiece.transform.localScale = Vector3.one * finalScale;
					currentPiece.gameObject.SetActive(true);

					currentPiece.Configure();

					pieceRenderers[rowIndex, colIndex] = currentPiece.pieceRenderer;

					// Reading .mesh gives this renderer its own mesh instance, so editing its UVs
					// does not affect other pieces.
					Mesh mesh = currentPiece.meshFilter.mesh;
					Vector2[] uv = mesh.uv;

					// The original per-piece UVs are copied to uv2 before uv is rewritten; Reset
					// later restores both channels.
					mesh.uv2 = uv;

					// Each piece samples a window three cells wide, from index-1 to index+2,
					// centred on its own cell so the connector area shows the neighbouring
					// picture. For a 2 by 2 grid with rowIndex 0, u runs from -0.5 to 1.0.
					uv[0] = new Vector2(((rowIndex - 1) * uOffset), ((colIndex - 1) * vOffset));
					uv[3] = new Vector2(((rowIndex - 1) * uOffset), ((colIndex + 2) * vOffset));
					uv[1] = new Vector2(((rowIndex + 2) * uOffset), ((colIndex + 2) * vOffset));
					uv[2] = new Vector2(((rowIndex + 2) * uOffset), ((colIndex - 1) * vOffset));

					mesh.uv = uv;

					startPosition.x += 1;

					piecesList.Add(currentPiece);
				}

				startPosition.y += 1;
				startPosition.x = restartX;
			}

			// Cells are visited in the same order as the first pass, so the cells at rowIndex-1
			// and colIndex-1 already have their connectors chosen when the current cell reads
			// them.
			for (int colIndex = 0; colIndex < cols; colIndex++)
			{
				for (int rowIndex = 0; rowIndex < rows; rowIndex++)
				{
					Renderer renderer = pieceRenderers[rowIndex, colIndex];

					// A property block sets per-renderer values without creating a material copy,
					// so all pieces can share one material.
					MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

					renderer.GetPropertyBlock(propertyBlock);

					propertyBlock.SetTexture(SHADER_MAIN_TEXTURE, mainTexture);
					propertyBlock.SetColor(SHADER_COLOR, Color.white);

					// A shared edge takes the opposite of the shape chosen by the neighbour: a
					// plain connector there means an inverted one here, and the reverse.
					if (rowIndex > 0)
						propertyBlock.SetTexture(SHADER_MASK01, rightConnector[rowIndex - 1, colIndex] ? invertedConnector : connector);
					else
						propertyBlock.SetTexture(SHADER_MASK01, colIndex == cols - 1 ? wallRound : wallFlat);

					if (rowIndex < rows - 1)
					{
						// Integer Random.Range(0, 2) returns 0 or 1, a coin flip between the two
						// shapes.
						if (UnityEngine.Random.Range(0, 2) == 0)
						{
							rightConnector[rowIndex, colIndex] = true;
							propertyBlock.SetTexture(SHADER_MASK02, connector);
						}
						else
						{
							rightConnector[rowIndex, colIndex] = false;
							propertyBlock.SetTexture(SHADER_MASK02, invertedConnector);
						}
					}
					else
						propertyBlock.SetTexture(SHADER_MASK02, colIndex == 0 ? wallRound : wallFlat);

					if (colIndex < cols - 1)
					{
						if (UnityEngine.Random.Range(0, 2) == 0)
						{
							topConnector[rowIndex, colIndex] = true;
							propertyBlock.SetTexture(SHADER_MASK03, connector);
						}
						else
						{
							topConnector[rowIndex, colIndex] = false;
							propertyBlock.SetTexture(SHADER_MASK03, invertedConnector);
						}
					}
					else
						propertyBlock.SetTexture(SHADER_MASK03, rowIndex == rows - 1 ? wallRound : wallFlat);

					if (colIndex > 0)
						propertyBlock.SetTexture(SHADER_MASK04, topConnector[rowIndex, colIndex - 1] ? invertedConnector : connector);
					else
						propertyBlock.SetTexture(SHADER_MASK04, rowIndex == 0 ? wallRound : wallFlat);

					// Written back only after all four masks are set, so the renderer gets the
					// complete block at once.
					renderer.SetPropertyBlock(propertyBlock);
				}
			}

			// Runs after placement, so each grid position is replaced by a random spot in a spawn
			// area; tags A1, A2 and so on follow list order.
			for (int index = 0; index < piecesList.Count; ++index)
			{
				piecesList[index].transform.position = GetRandomSpawn();
				piecesList[index].gameObject.tag = TAG_A + (index + 1);
			}
		}
		#endregion
		#region Finish Game
		/// <summary>
		/// Ends a won round: pieces go back to the pool but rows and cols stay, so the next
		/// RestartGame grows the grid from the current size.
		/// </summary>
		public void EndGame()
		{
			pieceCamera.SetActive(false);

			foreach (Piece piece in piecesList)
			{
				piece.Reset();
				piece.gameObject.SetActive(false);
			}

			piecesList.Clear();

			_victoryWindow.Show(true, 3);
			buttonBack.SetActive(false);

			_isInGame = false;
		}

		/// <summary>
		/// Unlike EndGame, this also resets the grid controller and shows the theme window; the
		/// grid size carries over.
		/// </summary>
		public void ReSelectTheme()
		{
			pieceCamera.SetActive(true);
			_isInGame = false;
			_victoryWindow.Close();

			controller.Reset();

			foreach (Piece piece in piecesList)
			{
				piece.Reset();
				piece.gameObject.SetActive(false);
			}

			piecesList.Clear();

			buttonBack.SetActive(true);

			SetThemeWindow();
		}
		#endregion

		#region  Interface actions
		public void OnBackButtonClick()
		{
			// During a round, back returns to the theme window; otherwise it leaves the game.
			if (_isInGame)
			{
				ReSelectTheme();
				return;
			}

			Singleton<SceneNavigation>.Instance.GoToGames();
		}

		/// <summary>
		/// Grows the grid and starts a new round with the same theme and sprite list; for example 2
		/// by 2 becomes 3 by 3, and 5 by 5 stays 5 by 5.
		/// </summary>
		public void RestartGame()
		{
			pieceCamera.SetActive(true);

			_victoryWindow.Close();
			buttonBack.SetActive(true);


			cols = cols < 5 ? cols + 1 : 5;
			rows = rows < 5 ? rows + 1 : 5;

			InitGame();

			controller.BuildBackground(piecesList, cols, rows, pieceRenderers);
		}
		#endregion

		private Vector2 GetRandomSpawn()
		{
			float x, y;

			// Rounding a value in 0..1 picks one of the two areas with roughly even odds.
			if (Mathf.Round(UnityEngine.Random.Range(0.0f, 1.0f)) == 0)
			{
				Rect newRect = leftSpawnArea;

				x = UnityEngine.Random.Range(newRect.x, newRect.xMax);
				y = UnityEngine.Random.Range(newRect.y, newRect.yMax);
			}
			else
			{
				Rect newRect = rightSpawnArea;

				x = UnityEngine.Random.Range(newRect.x, newRect.xMax);
				y = UnityEngine.Random.Range(newRect.y, newRect.yMax);
			}

			y = (x < -8f && y > 4.8f) ? y - 2f : y;

			return new Vector2(x, y);
		}

		#region  Themes
		public void SetThemeWindow()
		{
			selectionWindow.SetActive(true);
		}

		/// <summary>
		/// value must match a GameThemes name exactly, or Enum.Parse throws. The round starts only
		/// inside the loader callback, once _sprites holds the new list.
		/// </summary>
		public void SetCurrentTheme(string value)
		{
			currentTheme = (GameThemes)Enum.Parse(typeof(GameThemes), value);

            Singleton<AssetBundleDynamicContentLoader>.Instance.LoadJigsawIllustrations(currentTheme.ToString(), (response) => {
                _sprites = response;
                GameAnalytics.Instance.SendTheme(currentTheme.ToString());
                selectionWindow.SetActive(false);
                InitGame();
            });
		}
		#endregion
	}
}
