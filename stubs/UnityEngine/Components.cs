// Stand-in for the Unity engine: the components that the scripts use, the UI ones and UnityEvent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // A hierarchy in which children move and turn with their parent; positions and rotations are
    // kept local to it.
    public class Transform : Component
    {
        private List<Transform> children = new List<Transform>();
        private Vector3 localPosition;
        public Transform parent { get; private set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        /// <summary>
        /// No scale is kept, so a parent's scale never affects a child's position or direction,
        /// unlike Unity's Transform.
        /// </summary>
        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : parent.rotation.Inverse() * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : parent.rotation.Inverse() * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 up => rotation * new Vector3(0, 1, 0);
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        // Keeps the world position and rotation.
        public void SetParent(Transform newParent)
        {
            Vector3 oldPosition = position;
            Quaternion oldRotation = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = oldPosition;
            rotation = oldRotation;
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position);
        }

        // Turns forward toward the point, with up kept toward the world's up.
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 toTarget = worldPosition - position;
            float distance = toTarget.magnitude;
            if (distance > 0f)
            {
                rotation = Quaternion.Euler(-MathF.Asin(toTarget.y / distance) * Quaternion.Deg, MathF.Atan2(toTarget.x, toTarget.z) * Quaternion.Deg, 0f);
            }
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.Active<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
    }

    public enum ForceMode
    {
        Impulse
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public float mass = 1f;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force * (1f / mass);
        }
    }

    // A box of the given size around its transform.
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class Light : Behaviour
    {
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Material : Object
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction calls;

        public void AddListener(UnityAction call)
        {
            calls += call;
        }

        public void Invoke()
        {
            calls?.Invoke();
        }
    }
}

namespace UnityEngine.UI
{
    public class RawImage : Behaviour
    {
        /// <summary>
        /// The color starts as all zeros, alpha included, where Unity's Graphic starts white and
        /// opaque.
        /// </summary>
        public Color color;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}
