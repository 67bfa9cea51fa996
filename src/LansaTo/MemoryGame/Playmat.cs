/*
 * Runs the memory-game board as a single-instance controller that cards reach through GetPlaymat.
 * GameStart picks a layout by _cardsOnTable, activates the slot cards and pairs them with theme
 * sprites. Taps feed SetCardsForMatch, which holds up to two cards and switches State to Comparing
 * on the second. DirtyUpdate starts Compare when State is Comparing and no compare is running;
 * Compare scores or rejects the pair, then clears it and returns to Flipping. When every pair is
 * found, ClearGame shows the victory window, and KeepPlaying grows the card count by wins and
 * rebuilds through GameRestart.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Collections;
using UnityEngine.SceneManagement;
using welvivel.Extensions;

namespace LansaTo.MemoryGame {

    public class Playmat : Versioned
    {
        
        #region Atributes

        public enum BoardState : byte
        {
            Flipping,
            Comparing

        }
        public enum GameDificulty : byte
        {
            Easy,
            Medium,
            Hard,
            Extreme
        }

        /// <summary>
        /// Set in Awake; GetPlaymat returns it, so only the latest Playmat to wake is reachable.
        /// </summary>
        static private Playmat _mat;

        private List<Card> _cards = new List<Card>();

        private int _totalMatches;
        private int _matchesFound;

        [SerializeField] private List<Sprite> toys = new List<Sprite>();
        [SerializeField] private List<Sprite> animals = new List<Sprite>();
        [SerializeField] private List<Sprite> park = new List<Sprite>();
        private List<Sprite> _currentTheme = new List<Sprite>();

        /// <summary>
        /// Cards on the board: starts at 4 and grows in KeepPlaying to 6, 8, 12 and 18 as wins
        /// accumulate.
        /// </summary>
        private int _cardsOnTable = 4;

        private const string TUTORIAL_LAYER = "Tutorial";

        public BoardState State;
        [SerializeField] GameObject cardsContainer;
        [SerializeField] Layout layout;
        private GameObject _board;
        [SerializeField] GameObject particle;



        /// <summary>
        /// Theme index from 1 to 4; SetRandomIllustration maps 1, 2 and 3 to toys, animals and
        /// park, and 4 falls to park as well.
        /// </summary>
        private int _randomList;
        #endregion

        #region Added for Comparing

        Card _card1;
        Card _card2;

        private int _victoryCount;
        [SerializeField] VictoryCanvasController _victoryWindow;
        [SerializeField] GameObject backButton;


        /// <summary>
        /// Set for the whole run of Compare so DirtyUpdate does not start a second comparison for
        /// the same pair.
        /// </summary>
        bool _inCoroutine = false;
        #endregion
        #region Built-in Methods

        void Awake()
        {
            _mat = this;
            _victoryWindow.Close();      
            StartCoroutine(GameStart());
        }


        public override void DirtyUpdate()
        {
            if (State == BoardState.Comparing && !_inCoroutine){
                StartCoroutine(Compare());
                
            }
        }
        #endregion

        #region Own Methods
        public void SetCardsForMatch(Card c)
        {
            // The first tapped card fills _card1; any later tap fills _card2 and asks for a
            // comparison.
            if (_card1 == null)
            {
                _card1 = c;
                State = BoardState.Flipping;
            }else
            {
                _card2 = c;
                State = BoardState.Comparing;
            }
            MarkDirty();
        }


        IEnumerator Compare()
        {
            _inCoroutine = true;
            // Cards match when their sprite names are equal, as set by SetSprites.
            if (_card1.CardType == _card2.CardType)
            {
                _matchesFound++;
                yield return new WaitForSeconds(.3f);
                // The first two particle children are placed on the matched cards; all children
                // are switched on, and Particles switches them off after a second.
                particle.transform.GetChild(0).position = _card1.transform.position;
                particle.transform.GetChild(1).position = _card2.transform.position;
                for (int i = 0; i < particle.transform.childCount; i++)
                {
                    particle.transform.GetChild(i).gameObject.SetActive(true);
                }
                StartCoroutine(Particles());
                //play audio match
                _card1.CallMatch();
                _card2.CallMatch();

                // When the last pair is found, the board is cleared after a one-second pause,
                // before the pair fields are reset.
                if (_totalMatches == _matchesFound)
                {
                    yield return new WaitForSeconds(1.0f);
                    ClearGame();    
                }
                yield return null;
            }
            else
            {
                //mismatch tween effect and audio
                yield return new WaitForSeconds(.3f);
                _card1.CallMismatch();
                _card2.CallMismatch();

            }
            _card1 = null;
            _card2 = null;

            // Returning to Flipping only after both cards are cleared keeps Card taps blocked
            // while the comparison runs.
            State = BoardState.Flipping;
            _inCoroutine = false;

        }

        IEnumerator Particles()
        {
            yield return new WaitForSeconds(1.0f);
            for (int i = 0; i < particle.transform.childCount; i++)
            {
                particle.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        IEnumerator GameStart()
        {
            yield return null;

            //get the layout based on the _cardsOnTable var
            _board = this.layout.GetLayoutFromSlotsCount(_cardsOnTable);
            _board.transform.SetParent(cardsContainer.transform);

            SetCardsFromLayoutActive();

            SetCardTypes();
            LayerMask tutorialLayer = LayerMask.NameToLayer(TUTORIAL_LAYER);
            // When the container sits on the Tutorial layer, the board and every object beneath it
            // are moved to that layer too.
            if (cardsContainer.layer == tutorialLayer)
            {
                _board.layer = tutorialLayer;
                List<Transform> _allChildren = _board.GetComponentsInChildren<Transform>().ToList<Transform>();   

                foreach (Transform child in _allChildren)
                {
                    child.gameObject.layer = tutorialLayer;
                }
            }
        }

        void GameRestart()
        {
            // Card.Start runs only once, so a restart calls ShowCards itself to hold every card
            // untappable for its first two seconds.
            SelectLayout(_cardsOnTable);
            SetCardsFromLayoutActive();         
            
            SetCardTypes();
            ShowCards();
        }

        private void SelectLayout(int value = 4)
        {
            _board = this.layout.GetLayoutFromSlotsCount(value);
        }

        private void SetCardsFromLayoutActive()
        {
            _cards.Clear();
            _cards = null;
            _cards = new List<Card>();
            foreach (Slot slot in layout.Slots)
            {
                // Slot.Awake deactivates its card, so each card is switched back on here and
                // collected in slot order.
                slot.Card.gameObject.SetActive(true);
                _cards.Add(slot.Card);
            }
        }
        private void SetCardTypes()
        {
            _randomList = UnityEngine.Random.Range(1, 5);
            SetRandomIllustration();

            //card list of sprites for distribute between over levels
            List<Sprite> listSprites = new List<Sprite>();

            //shuffle the cards to be used
            _cards.Shuffle();
            int numCards = _cards.Count;
            //set the cards to display the same sprite
            for (int i = 0; i < numCards / 2; ++i)
            {

                Card cardOne = _cards[i];
                Card cardTwo = _cards[numCards - 1 - i];

                //check if is tutorial the number of cards is equal the size of toys list
                int random = UnityEngine.Random.Range(0, _currentTheme.Count);
                // When the theme holds exactly one sprite per pair, sprites are used in order
                // instead of at random.
                if (numCards / 2 == _currentTheme.Count)
                {
                    random = i;
                }

                Sprite illustration = _currentTheme[random];
                if (listSprites.Contains(illustration))
                {
                    // Repeats this pair when the sprite is already used, so the theme needs at least
                    // as many sprites as pairs or the loop never ends.
                    i--;
                    continue;
                }

                cardOne.SetSprites(illustration);
                cardTwo.SetSprites(illustration);
                listSprites.Add(illustration);
            }
            // Integer halving: 5 cards give 2 matches, and the middle card gets no sprite from the
            // loop above.
            _totalMatches = _cards.Count / 2;
            _matchesFound = 0;

        }

        private void ShowCards()
        {
            foreach (Card card in _cards)
            {
                card.ShowCards();
            }
        }

        private void ClearGame()
        {
            for (int i = 0; i < _cards.Count; i++)
            {
                _cards[i].ResetCard();      
            }
            // Win count that KeepPlaying compares against thresholds to grow the board.
            _victoryCount++;
            backButton.SetActive(false);
            _victoryWindow.Show(true,3);
            GameManagerSingleton.Instance.ToggleCamera();


        }

        private void ClearBoard()
        {
            _board.SetActive(false);
        }

        public void KeepPlaying()
        {
            GameManagerSingleton.Instance.ToggleCamera();
            ClearBoard();
            backButton.SetActive(true);
            _victoryWindow.Close();
            _card1 = null;
            _card2 = null;

            // Thresholds use total wins: from 4 cards, the second win moves to 6; from 6, the
            // fourth win to 8; from 8, the sixth to 12; from 12, the eighth to 18.
            switch (_cardsOnTable)
            {
                case 4:
                    if (_victoryCount >= 2)
                    {
                        _cardsOnTable += 2;
                    }
                    break;
                case 6:
                    if (_victoryCount >= 4)
                    {
                        _cardsOnTable += 2;
                    }
                    break;
                case 8:
                    if (_victoryCount >= 6)
                    {
                        _cardsOnTable += 4;
                    }                
                    break;
                case 12:               
                    if (_victoryCount >= 8)
                    {
                        _cardsOnTable += 6;
                    }                    
                    break;
                case 18:
                    if (_victoryCount == 12)
                    {
                        _cardsOnTable = _cardsOnTable;
                    }
                    break;
                case 5:
                    break; 
                case 7:
                    break; 
            }

            GameRestart();
        }

        void SetRandomIllustration()
        {
            // A theme is picked by reference, so _currentTheme shares its list with toys, animals
            // or park.
            _currentTheme = new List<Sprite>();
            switch (_randomList){
                case 1:
                    _currentTheme = toys;
                    break;
                case 2:
                    _currentTheme = animals;
                    break;
                case 3:
                    _currentTheme = park;
                    break;
                default:
                    _currentTheme = park;
                    break;
            }

            
        }


        static public Playmat GetPlaymat()
        {
            return _mat;
        }
        #endregion
    }
}
