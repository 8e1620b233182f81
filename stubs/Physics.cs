// Stand-in for Unity's 2D physics (UnityEngine): circles only, no gravity, no bounce; bodies pass
// through each other and only report the contact.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public enum ForceMode2D { Force, Impulse }

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float drag;
    public float mass = 1;

    /// <summary>
    /// The mode is ignored, so Force acts as an impulse here; Unity scales a Force by the physics
    /// time step.
    /// </summary>
    public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force / mass;
}

public class Collider2D : Behaviour
{
    public bool isTrigger;
    public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
}

public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;
}

public class Collision2D
{
    public Collider2D collider;
}

public struct RaycastHit2D
{
    public Collider2D collider;
    public float distance;
}

public static class Physics2D
{
    static HashSet<(Collider2D, Collider2D)> touching = new();

    static IEnumerable<CircleCollider2D> Live(int layerMask) =>
        from go in GameObject.all.ToArray()
        where go.activeInHierarchy && (1 << go.layer & layerMask) != 0
        from c in go.components.OfType<CircleCollider2D>()
        where c.enabled
        select c;

    /// <summary>Moves the bodies, then tells both sides of every contact that has just begun.</summary>
    internal static void Step()
    {
        foreach (Rigidbody2D body in GameObject.all.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Rigidbody2D>()).ToArray())
        {
            body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            body.velocity *= Math.Clamp(1 - body.drag * Time.deltaTime, 0, 1);
        }
        CircleCollider2D[] colliders = Live(-1).ToArray();
        var now = new HashSet<(Collider2D, Collider2D)>();
        for (int i = 0; i < colliders.Length; i++)
        {
            for (int j = i + 1; j < colliders.Length; j++)
            {
                CircleCollider2D a = colliders[i], b = colliders[j];
                if ((a.attachedRigidbody || b.attachedRigidbody)
                    && Vector2.Distance(a.transform.position, b.transform.position) < a.radius + b.radius)
                {
                    now.Add((a, b));
                }
            }
        }
        // Only enter messages are sent here, with none of Unity's stay or exit messages, and
        // bodies keep moving through each other.
        foreach ((Collider2D a, Collider2D b) in now.Except(touching).ToArray())
        {
            if (a.isTrigger || b.isTrigger)
            {
                a.gameObject.Send("OnTriggerEnter2D", b);
                b.gameObject.Send("OnTriggerEnter2D", a);
            }
            else
            {
                a.gameObject.Send("OnCollisionEnter2D", new Collision2D { collider = b });
                b.gameObject.Send("OnCollisionEnter2D", new Collision2D { collider = a });
            }
        }
        touching = now;
    }

    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity, -1);

    /// <summary>The nearest circle the segment meets; distance 0 when the origin is inside it.</summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        direction = direction.normalized;
        var nearest = new RaycastHit2D { distance = float.PositiveInfinity };
        foreach (CircleCollider2D c in Live(layerMask))
        {
            Vector2 f = origin - (Vector2)c.transform.position;
            float b = f.x * direction.x + f.y * direction.y;
            float inside = f.x * f.x + f.y * f.y - c.radius * c.radius;
            float t = inside <= 0 ? 0 : b * b - inside < 0 ? -1 : -b - (float)Math.Sqrt(b * b - inside);
            if (t >= 0 && t <= distance && t < nearest.distance)
            {
                nearest = new RaycastHit2D { collider = c, distance = t };
            }
        }
        return nearest;
    }

    public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
        Live(layerMask).Where(c => Vector2.Distance(point, c.transform.position) < radius + c.radius).ToArray();
}
