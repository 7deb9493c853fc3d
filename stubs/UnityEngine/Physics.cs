// Stand-in for the Unity engine's physics and camera (UnityEngine core): Rigidbody moved each fixed
// step (no gravity), Box/Mesh colliders with world bounds, OnCollisionEnter when colliders start to
// overlap, Physics.RaycastNonAlloc nearest first, and Camera with a perspective ScreenPointToRay.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public float distance;
        public Collider collider;
    }

    // gameObject is the other body's object, or the other collider's when it has no body.
    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;

        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;

        public abstract Bounds bounds { get; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);

        // World bounds of a local box: its eight corners through the transform.
        protected Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Vector3 first = transform.TransformPoint(center - size * 0.5f);
            var box = new Bounds { min = first, max = first };
            for (int i = 1; i < 8; i++)
            {
                var corner = new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f);
                box.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size, corner)));
            }
            return box;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds => WorldBox(center, size);
    }

    // Taken as a unit cube scaled by its transform.
    public class MeshCollider : Collider
    {
        public bool convex;

        public override Bounds bounds => WorldBox(Vector3.zero, Vector3.one);
    }

    public class MeshRenderer : Component
    {
        public bool enabled = true;
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool isKinematic;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        public void ResetCenterOfMass()
        {
        }
    }

    public static class Physics
    {
        private static HashSet<long> s_Touching = new HashSet<long>();

        // Layer 2 (Ignore Raycast) is left out, as by Unity's default mask.
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider collider in LiveColliders())
            {
                if (collider.gameObject.layer != 2 && collider.bounds.IntersectRay(ray, out float distance))
                {
                    hits.Add(new RaycastHit { collider = collider, distance = distance });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            int count = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }

        internal static void Clear() => s_Touching.Clear();

        private static List<Collider> LiveColliders()
            => EngineHost.GameObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<Collider>()).Where(c => c.enabled).ToList();

        // One fixed step: non-kinematic bodies move by their velocities, then colliders of
        // different bodies (one of them moving) that start to overlap get OnCollisionEnter.
        internal static void Step(float dt)
        {
            foreach (Rigidbody body in EngineHost.GameObjects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Rigidbody>()))
            {
                if (body != null && !body.isKinematic)
                {
                    Transform t = body.transform;
                    t.position += body.velocity * dt;
                    float speed = body.angularVelocity.magnitude;
                    if (speed > 0)
                    {
                        t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, body.angularVelocity) * t.rotation;
                    }
                }
            }
            List<Collider> colliders = LiveColliders();
            List<Bounds> bounds = colliders.ConvertAll(c => c.bounds);
            List<Rigidbody> bodies = colliders.ConvertAll(c => c.attachedRigidbody);
            var touching = new HashSet<long>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Rigidbody a = bodies[i], b = bodies[j];
                    bool moving = a != null && !a.isKinematic || b != null && !b.isKinematic;
                    int first = colliders[i].GetInstanceID(), second = colliders[j].GetInstanceID();
                    long key = ((long)Math.Min(first, second) << 32) | (uint)Math.Max(first, second);
                    if (moving && !ReferenceEquals(a, b) && bounds[i].Intersects(bounds[j]) && touching.Add(key) && !s_Touching.Contains(key))
                    {
                        Notify(colliders[i], a, new Collision { collider = colliders[j], rigidbody = b });
                        Notify(colliders[j], b, new Collision { collider = colliders[i], rigidbody = a });
                    }
                }
            }
            s_Touching = touching;
        }

        // To the collider's object and, when different, to its body's object.
        private static void Notify(Collider self, Rigidbody body, Collision collision)
        {
            EngineHost.SendAll(self.gameObject, "OnCollisionEnter", collision);
            if (body != null && body.gameObject != self.gameObject)
            {
                EngineHost.SendAll(body.gameObject, "OnCollisionEnter", collision);
            }
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        // The first enabled camera of an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                return EngineHost.GameObjects.Where(go => go.activeInHierarchy && go.tag == "MainCamera")
                    .Select(go => go.GetComponent<Camera>()).FirstOrDefault(camera => camera != null && camera.enabled);
            }
        }

        // From the near plane through the screen point, with the vertical fieldOfView.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float width = EngineHost.ScreenWidth, height = EngineHost.ScreenHeight, aspect = width / height;
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var local = new Vector3((position.x / width * 2f - 1f) * tan * aspect, (position.y / height * 2f - 1f) * tan, 1f);
            Vector3 direction = transform.rotation * local;
            return new Ray(transform.position + direction * nearClipPlane, direction);
        }
    }
}
