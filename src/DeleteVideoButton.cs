/*
 * Turns pointer events on a UI element into three UnityEvents. A press raises OnPointerDown, a
 * release raises OnCancelClick, and a finished click raises OnPointerUp. Unity's event system runs
 * the release handler before the click handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class DeleteVideoButton : MonoBehaviour,IPointerDownHandler,IPointerUpHandler, IPointerClickHandler
{
    public UnityEvent OnPointerDown;
    public UnityEvent OnPointerUp;
    public UnityEvent OnCancelClick;


    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        OnPointerDown?.Invoke();
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        OnCancelClick?.Invoke();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnPointerUp?.Invoke();
    }
}
