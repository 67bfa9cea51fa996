using System.Collections.Generic;
using System.Linq;
using EvvaRo;
using UnityEngine;

/// <summary>
/// The main menu's ferris wheel. It turns slowly and gives its cabins, linked in a ring by slot, the
/// enabled cartoons in order, starting from the last one chosen (firstCabinId). When a cabin comes
/// into view its window opens and the cabin behind it, still out of view, takes the next cartoon, so
/// the wheel runs through every cartoon. Each cabin gets its cartoon's menu sprite once the menu
/// bundle is loaded.
/// </summary>
public class WheelMenu : MonoBehaviour
{
    [SerializeField] private float _degreesPerSecond = 6f;

    private CabinButton[] _cabins;
    private List<Cartoon> _cartoons = new List<Cartoon>();
    private Dictionary<string, Sprite> _menuSprites = new Dictionary<string, Sprite>();

    private void Start()
    {
        _cabins = GetComponentsInChildren<CabinButton>().OrderBy(cabin => cabin.GetNumeral()).ToArray();
        for (int i = 0; i < _cabins.Length; i++)
        {
            var cabin = _cabins[i];
            cabin.Next = _cabins[(i + 1) % _cabins.Length];
            cabin.Previous = _cabins[(i + _cabins.Length - 1) % _cabins.Length];
            cabin.OnCartoonSpriteLoaded = (button, sprite) =>
            {
                button.Cartoon.Sprite = sprite;
                cabin.UpdateSprite(sprite, cabin.PositionSprite);
            };
        }

        _cartoons = GameManagerSingleton.Instance.CartoonsList.Cartoons.Where(cartoon => cartoon.Enabled).OrderBy(cartoon => cartoon.sortOrder).ToList();
        if (_cartoons.Count == 0)
        {
            return;
        }

        int first = Mathf.Max(0, _cartoons.FindIndex(cartoon => cartoon.Id == GameManagerSingleton.Instance.firstCabinId));
        for (int i = 0; i < _cabins.Length; i++)
        {
            Assign(_cabins[i], (first + i) % _cartoons.Count);
        }

        DynamicContentCache.Instance.LoadAllCartoonThumbnailMenu(sprites =>
        {
            _menuSprites = sprites;
            foreach (var cabin in _cabins)
            {
                ShowSprite(cabin);
            }
        });
    }

    private void Update()
    {
        transform.Rotate(0f, 0f, -_degreesPerSecond * Time.deltaTime);
    }

    public void CabinVisibilityChange(CabinButton cabin)
    {
        if (!cabin.IsVisible || _cartoons.Count == 0)
        {
            return;
        }

        cabin.Tap.enabled = false;
        cabin.animator.SetTrigger(CabinButton.WINDOW_OPEN_TRIGGER);
        Assign(cabin.Next, (cabin.PositionSprite + 1) % _cartoons.Count);
    }

    private void Assign(CabinButton cabin, int position)
    {
        var cartoon = _cartoons[position];
        cabin.PositionSprite = position;
        cabin.CartoonID = cartoon.Id;
        cabin.CartoonName = cartoon.Name;
        cabin.CartoonOrder = cartoon.sortOrder;
        if (cabin.FreeSign != null)
        {
            cabin.FreeSign.Refresh(cartoon);
        }
        ShowSprite(cabin);
    }

    private void ShowSprite(CabinButton cabin)
    {
        if (_menuSprites.TryGetValue(cabin.Cartoon.Key, out var sprite))
        {
            cabin.cartoonButton.OnSpriteLoaded?.Invoke(cabin.cartoonButton, sprite);
        }
        else
        {
            cabin.UpdateSprite(null, cabin.PositionSprite);
        }
    }
}
