/// <summary>
/// By default a kick destroys the object; subclasses override OnKick to react differently.
/// </summary>
public class KickableObject : UnityEngine.MonoBehaviour {
    public virtual void OnKick(bool kickToRight) {
        UnityEngine.Object.Destroy(gameObject);
    }
}
