/*
 * Swings the hook between x = 5 and x = -5, each leg lasting _speed seconds, by starting a new
 * DOTween move from each leg's completion callback.
 */
using DG.Tweening;
using UnityEngine;

public class Hook_Script : MonoBehaviour
{
    private float _direction = 5f;
    public DG.Tweening.Tween _Mov;
    public float _speed = 0;

    public void MoveHook()
    {
        _Mov = transform.DOMoveX(_direction, _speed).OnComplete(() => {
            _Mov.Kill();
            _direction *= -1;
            MoveHook();
        });
    }
    public void SpeedIncrease()
    {
        if (_speed > 1)
        {
            _speed -= 0.15f;
        }
    }
}
