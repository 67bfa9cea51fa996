using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LansaTo.JigsawGame
{
    /// <summary>
    /// Lays out the background tiles under the puzzle and ends the round once every tile collider
    /// is off.
    /// </summary>
    public class GridController : MonoBehaviour
    {
        #region Attributes

        //background
        List<BackgroundPiece> piecesList = new List<BackgroundPiece>();
        [SerializeField] BackgroundPiece pieceBackgroundPrefab;
        [SerializeField] GameObject _backgroundPiecesContainer;

        [SerializeField] GameObject background;

        //scale
        float scale = 1.0f;

        //components size
        const float PIECE_SIZE = 0.333f;

        JigsawController jsController;
        List<BackgroundPiece> _allBackgroundPieces = new List<BackgroundPiece>();

        bool initialized;
        bool finalized;
        int victoryCount;
        int piecesCount;
        #endregion

        #region Built-in Methods
        private void Awake()
        {
            // Pool of inactive tiles; it must hold at least cols times rows tiles.
            _allBackgroundPieces = _backgroundPiecesContainer.GetComponentsInChildren<BackgroundPiece>().ToList<BackgroundPiece>();
            _allBackgroundPieces.ForEach(piece => piece.gameObject.SetActive(false));
        }
        void Start()
        {

        }
        #endregion

        #region Own Methods

        public void Reset()
        {
            foreach (BackgroundPiece backgroundPiece in _allBackgroundPieces)
            {
                backgroundPiece.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Needs at least cols times rows entries in puzzlePieces and a pieceRenderers array sized
        /// for every index.
        /// </summary>
        public void BuildBackground(List<Piece> puzzlePieces, int cols, int rows, Renderer[,] pieceRenderers)
        {
            //clean
            foreach (BackgroundPiece backgroundPiece in piecesList)
            {
                backgroundPiece.Reset();
                backgroundPiece.gameObject.SetActive(false);
            }
            piecesList.Clear();

            // Only square 2 to 5 grids set a scale; other sizes keep the previous one.
            if (cols == 2 && rows == 2)
            {
                scale = 3;
            }

            if (cols == 3 && rows == 3)
            {
                scale = 2;
            }

            if (cols == 4 && rows == 4)
            {
                scale = 2;
            }

            if (cols == 5 && rows == 5)
            {
                scale = 1.5f;
            }

            Vector3 position = Vector3.zero;


            //set the initial cols position - Odd heights must have different values
            position.x = cols % 2 == 0 ? -((PIECE_SIZE / 2 * scale) + ((PIECE_SIZE * scale) * ((cols / 2) - 1))) : -((PIECE_SIZE * scale) * (cols - 1) / 2);

            //set the initial rows position - Odd heights must have different values
            position.y = rows % 2 == 0 ? -((PIECE_SIZE / 2 * scale) + ((PIECE_SIZE * scale) * ((rows / 2) - 1))) : -((PIECE_SIZE * scale) * (rows - 1) / 2);


            //assing initial cols position to another variable
            float initialX = position.x;

            //get the texture uv for pre-calcule the uv regardign the size and what we have to show in the right piece
            float uCoor = 1f / cols;
            // With 3 rows, v steps by 0.333.
            float vCoor = 1f / rows;

            //counter for background
            int i = 0;

            //iterate cols
            for (int row = 0; row < cols; row++)
            {
                //iterate rows
                for (int col = 0; col < rows; col++)
                {
                    //load a background from pool
                    BackgroundPiece background = _allBackgroundPieces[i];
                    i++;



                    //set position and scale
                    background.transform.position = position;
                    background.transform.localScale = new Vector3(scale, scale, scale);


                    //activate the background for use
                    background.gameObject.SetActive(true);

                    //get the renderer copy from background to asion all meshes at the same time
                    pieceRenderers[col, row] = background.PieceRenderer;

                    //get and copy the uv in order to redefine the uv in the right order
                    Mesh mesh = background.MeshFilter.mesh;
                    Vector2[] uv = mesh.uv;
                    // Keeps the original UVs in uv2, presumably for the piece mask, before uv is
                    // overwritten.
                    mesh.uv2 = uv;

                    //+- 1 - for start and dont cutting the piece
                    uv[0] = new Vector2((col - 1) * uCoor, (row - 1) * vCoor);
                    uv[3] = new Vector2((col - 1) * uCoor, (row + 2) * vCoor);
                    uv[1] = new Vector2((col + 2) * uCoor, (row + 2) * vCoor);
                    uv[2] = new Vector2((col + 2) * uCoor, (row - 1) * vCoor);

                    //definitelly assing the new uvs to the background piece
                    mesh.uv = uv;

                    //update the position in x-axis for the next background
                    position.x += PIECE_SIZE * scale;

                    //add the background to own list
                    piecesList.Add(background);

                }
                //update the position in y-axis for the next background
                position.y += PIECE_SIZE * scale;

                //reset the position at x-axis to the initial position
                position.x = initialX;
            }

            //set every mask up
            for (int index = 0; index < piecesList.Count; index++)
            {
                Renderer targetPieceRenderer = piecesList[index].transform.GetComponent<Renderer>();
                // Pairs background tiles to puzzle pieces by index, so both lists must be in the
                // same order.
                Renderer sourcePieceRenderer = puzzlePieces[index].transform.GetComponent<Renderer>();

                MaterialPropertyBlock destineBlock = new MaterialPropertyBlock();
                MaterialPropertyBlock sourceBlock = new MaterialPropertyBlock();

                targetPieceRenderer.GetPropertyBlock(destineBlock);
                sourcePieceRenderer.GetPropertyBlock(sourceBlock);

                destineBlock.SetTexture("_MainTex", sourceBlock.GetTexture("_MainTex"));
                destineBlock.SetTexture("_Mask", sourceBlock.GetTexture("_Mask"));
                destineBlock.SetTexture("_Mask2", sourceBlock.GetTexture("_Mask2"));
                destineBlock.SetTexture("_Mask3", sourceBlock.GetTexture("_Mask3"));
                destineBlock.SetTexture("_Mask4", sourceBlock.GetTexture("_Mask4"));

                targetPieceRenderer.SetPropertyBlock(destineBlock);

                piecesList[index].transform.parent = this.transform;
                // The name and tag "A1", "A2" and so on must exist as tags in the project.
                piecesList[index].transform.gameObject.name = "A" + (index + 1);
                piecesList[index].transform.gameObject.tag = "A" + (index + 1);
            }

            initialized = true;
        }

        void Update()
        {
            if (!initialized) return;
            // Ends only when every tile collider is off; finalized stops EndGame from starting on
            // each frame.
            if (!piecesList.All(slot => slot != null && !slot.ColliderEnabled) || finalized)
                return;

            StartCoroutine(EndGame());


        }

        IEnumerator EndGame()
        {
            // Stays set through the one-second wait and is cleared with initialized, so only a new
            // build restarts the check.
            finalized = true;
            yield return new WaitForSeconds(1.0f);
            // jController must be assigned before the round ends.
            jsController.EndGame();
            finalized = false;
            initialized = false;
        }

        #endregion

        #region Setters and getters
        public JigsawController jController
        {
            get
            {
                return jsController;
            }

            set
            {
                jsController = value;
            }
        }
        #endregion
    }
}
