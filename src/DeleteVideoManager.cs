/*
 * Links a fixed list of thumbnails so they share delete mode. When any one raises OnEnableDelete
 * or OnDisableDelete, every listed thumbnail shows or hides its delete button. Each thumbnail
 * still runs its own EnableDelete checks.
 */
using UnityEngine;

public class DeleteVideoManager : MonoBehaviour
{
    [SerializeField] private DeleteVideoHandler[] _thumbnails;

    private void Awake()
    {
        foreach (var thumbnail in _thumbnails)
        {
            thumbnail.OnEnableDelete.AddListener(EnableDelete);
            thumbnail.OnDisableDelete.AddListener(DisableDelete);
        }
    }

    public void EnableDelete()
    {
        foreach (var thumbnail in _thumbnails)
        {
            thumbnail.EnableDeleteButton();
        }
    }

    public void DisableDelete()
    {
        foreach (var thumbnail in _thumbnails)
        {
            thumbnail.DisableDeleteButton();
        }
    }
}
