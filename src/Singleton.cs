using UnityEngine;

/// <summary>
/// Base of the app's single-instance components. Instance finds the component in the loaded
/// scenes or creates it on a new object; the first instance to wake keeps its object across
/// scenes and configures itself once, and a later duplicate destroys its own object.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();

                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }

            return _instance;
        }
    }

    protected virtual void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this as T;
        DontDestroyOnLoad(gameObject);
        ConfigureClass();
    }

    protected abstract void ConfigureClass();
}
