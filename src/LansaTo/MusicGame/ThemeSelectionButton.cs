/*
 * UI button for one music theme. It starts unhighlighted from Awake, a click passes its theme to
 * ThemeSelectionController.Instance, and Select and Deselect toggle its highlight object.
 */
using UnityEngine;

namespace LansaTo.MusicGame
{
    public class ThemeSelectionButton : MonoBehaviour
    {
        [SerializeField] private MusicThemes _theme;

        [SerializeField] private GameObject _selectionGameObject;

        public MusicThemes Theme { get { return _theme; } }

        private void Awake()
        {
            this.Deselect();
        }

        public void OnClick()
        {
            ThemeSelectionController.Instance.SelectTheme(_theme);
        }

        public void Select()
        {
            _selectionGameObject?.SetActive(true);
        }

        public void Deselect()
        {
            _selectionGameObject?.SetActive(false);
        }
    }
}
