// Stand-in for the Unity engine: bodies, colliders and contacts (2D and 3D). No solver: a body that
// isn't kinematic moves by its velocity each fixed step and is slowed by its drag; no gravity, no
// collision response. Contacts come from overlapping world bounds (Core.Contacts in Engine.cs).
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        /// <summary>Radians per second.</summary>
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }

        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        /// <summary>Force: velocity += F / mass * dt; Impulse: velocity += F / mass.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Core.Dt; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Acceleration: velocity += force * Core.Dt; break;
            }
        }

        /// <summary>
        /// Sets the transform at once; Unity moves the body to the position during the next physics
        /// step, not right away.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;
        public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }

        internal void Step(float dt)
        {
            if (isKinematic) return;
            var t = transform;
            if (velocity.sqrMagnitude > 0f) t.position += velocity * dt;
            var w = angularVelocity;
            if (w.sqrMagnitude > 0f) t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
            velocity *= 1f / (1f + drag * dt);
            angularVelocity *= 1f / (1f + angularDrag * dt);
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        /// <summary>Degrees per second.</summary>
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
        public float rotation
        {
            get => transform.eulerAngles.z;
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        /// <summary>Force: velocity += F / mass * dt; Impulse: velocity += F / mass.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Core.Dt;

        /// <summary>
        /// Like Rigidbody.MovePosition, this sets the position at once, where Unity moves the body
        /// during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 position) => this.position = position;
        public void Sleep() { velocity = Vector2.zero; angularVelocity = 0f; }

        internal void Step(float dt)
        {
            if (isKinematic) return;
            var t = transform;
            if (velocity.sqrMagnitude > 0f) t.position += (Vector3)(velocity * dt);
            if (angularVelocity != 0f) t.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * t.rotation;
            velocity *= 1f / (1f + drag * dt);
            angularVelocity *= 1f / (1f + angularDrag * dt);
        }
    }

    /// <summary>World bounds come from the position, the lossy scale and size/radius/offset;
    /// rotation is ignored. 2D bounds have no depth and sit at the object's z.</summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => m_GameObject.GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                var t = transform;
                var s = t.lossyScale;
                var center = t.position + new Vector3(offset.x * s.x, offset.y * s.y, 0f);
                var half = HalfSize(new Vector2(Math.Abs(s.x), Math.Abs(s.y)));
                return new Bounds(center, new Vector3(half.x * 2f, half.y * 2f, 0f));
            }
        }

        internal abstract Vector2 HalfSize(Vector2 scale);
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override Vector2 HalfSize(Vector2 s) => new Vector2(size.x * s.x, size.y * s.y) * 0.5f;
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override Vector2 HalfSize(Vector2 s) => Vector2.one * (radius * Math.Max(s.x, s.y));
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => m_GameObject.GetComponentInParent<Rigidbody>();

        /// <summary>
        /// Rotation is ignored here, as for the 2D colliders; Unity's Collider.bounds is a
        /// world-aligned box that encloses the rotated collider.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var t = transform;
                var s = t.lossyScale;
                var a = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
                return new Bounds(t.position + Vector3.Scale(Center, s), Vector3.Scale(Size(a), a));
            }
        }

        internal abstract Vector3 Center { get; }
        internal abstract Vector3 Size(Vector3 absScale);
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 Center => center;
        internal override Vector3 Size(Vector3 a) => size;
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 Center => center;
        internal override Vector3 Size(Vector3 a)
        {
            // Sized so that the scaled box is 2 r x the largest scale on every axis.
            float m = Math.Max(a.x, Math.Max(a.y, a.z)) * radius * 2f;
            return new Vector3(Transform.Div(m, a.x), Transform.Div(m, a.y), Transform.Div(m, a.z));
        }
    }

    public struct ContactPoint2D
    {
        /// <summary>The middle of the overlap of the two bounds.</summary>
        public Vector2 point { get; internal set; }
    }

    /// <summary>What OnCollisionEnter2D gets: collider/gameObject/rigidbody are the other side's.</summary>
    public class Collision2D
    {
        internal Collision2D(Collider2D self, Collider2D other)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
            Bounds a = self.bounds, b = other.bounds;
            var point = new Vector2(Math.Max(a.min.x, b.min.x) + Math.Min(a.max.x, b.max.x), Math.Max(a.min.y, b.min.y) + Math.Min(a.max.y, b.max.y)) * 0.5f;
            contacts = new[] { new ContactPoint2D { point = point } };
        }

        public Collider2D collider { get; }
        public Rigidbody2D rigidbody { get; }
        public Transform transform => collider.transform;
        public GameObject gameObject => collider.gameObject;
        public ContactPoint2D[] contacts { get; }
    }

    /// <summary>What OnCollisionEnter gets: collider/gameObject/rigidbody are the other side's.</summary>
    public class Collision
    {
        internal Collision(Collider other)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
        }

        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public Transform transform => collider.transform;
        public GameObject gameObject => collider.gameObject;
    }
}
