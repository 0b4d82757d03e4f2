/*
 * Eases a filled sprite's fill amount toward a target value over several frames in a coroutine.
 * Setting value clamps it to 0..1 and starts the coroutine only when none is running and the
 * object is active, while SnapValue jumps there at once.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("NGUI/UI/Progressbar Smoothed")]
public class UIProgressBarSmoothed : MonoBehaviour {
    public UIFilledSprite m_filledSprite;

    float _currentValue;
    bool _animationRunning;
    float _speed = 3f;
    /// <summary>
    /// -1 makes the first clamped assignment always count as a change.
    /// </summary>
    protected float _value = -1;

    public float value {
        get { return _value; }
        set {
            float temp = Mathf.Clamp01(value);
            if (temp != _value) {
                _value = temp;
                if (!_animationRunning && gameObject.activeInHierarchy) {
                    StartCoroutine(Animate());
                }
            }
        }
    }
    internal void SnapValue(float alpha)
    {
        _value = Mathf.Clamp01(alpha);
        _currentValue = _value;
        _animationRunning = false;
        m_filledSprite.fillAmount = _currentValue;
    }

    public void OnDisable() {
        _animationRunning = false;
    }

    public float speed {
        get { return _speed; }
        set { _speed = value; }
    }

    IEnumerator Animate() {
        _animationRunning = true;
        // Each frame covers deltaTime*speed of the remaining gap (0.02*3 = 6%) until the gap is
        // within 0.005, then it snaps to the target.
        while (Mathf.Abs(_value - _currentValue) > 0.005f) {
            _currentValue = Mathf.Lerp(_currentValue, _value, Time.deltaTime * _speed);
            m_filledSprite.fillAmount = _currentValue;
            yield return null;
        }
        _currentValue = _value;
        m_filledSprite.fillAmount = _currentValue;
        _animationRunning = false;
    }
}
