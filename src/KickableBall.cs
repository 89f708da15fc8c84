/// <summary>
/// A ball that stays still until kicked, then gets 2D physics with a random launch velocity and
/// spin, and destroys itself two seconds later. m_lifetime starts at zero, so Update counts down
/// only after OnKick sets it.
/// </summary>
public class KickableBall : KickableObject {
    private const float LifetimeOnKick = 2f;
    [UnityEngine.SerializeField]
    private UnityEngine.Vector3 m_placementOffset;
    private float m_lifetime;
    [UnityEngine.SerializeField]
    private float m_minKickVelocityX = 5f;
    [UnityEngine.SerializeField]
    private float m_maxKickVelocityX = 6f;
    [UnityEngine.SerializeField]
    private float m_minKickVelocityY = 5f;
    [UnityEngine.SerializeField]
    private float m_maxKickVelocityY = 6f;
    [UnityEngine.SerializeField]
    private float m_minAngularVelocity = 180f;
    [UnityEngine.SerializeField]
    private float m_maxAngularVelocity = 360f;

    private void Start() {
        UnityEngine.RectTransform rectTransform = (UnityEngine.RectTransform)transform;
        // The serialized offset is applied once, at start, to the placed position.
        rectTransform.Translate(m_placementOffset);
    }

    private void Update() {
        // Zero means not yet kicked, so no countdown happens.
        if (m_lifetime > 0f) {
            m_lifetime -= UnityEngine.Time.deltaTime;
            if (m_lifetime <= 0f) {
                UnityEngine.Object.Destroy(gameObject);
            }
        }
    }

    public override void OnKick(bool kickToRight) {
        // The ball has no physics body until the kick adds one.
        UnityEngine.Rigidbody2D body = gameObject.AddComponent<UnityEngine.Rigidbody2D>();
        rigidbody2D.gravityScale = 1.25f;
        // Each kick draws speeds from the serialized ranges; for a left kick an x of 5.5 becomes
        // -5.5, while y stays upward.
        float velocityX = UnityEngine.Random.Range(m_minKickVelocityX, m_maxKickVelocityX);
        float velocityY = UnityEngine.Random.Range(m_minKickVelocityY, m_maxKickVelocityY);
        UnityEngine.Vector2 velocity = new UnityEngine.Vector2(velocityX, velocityY);
        if (!kickToRight) {
            velocity.x *= -1f;
        }
        body.velocity = velocity;
        // The spin is drawn from a positive range whichever way the ball is kicked.
        body.angularVelocity = UnityEngine.Random.Range(m_minAngularVelocity, m_maxAngularVelocity);
        m_lifetime = LifetimeOnKick;
    }
}
