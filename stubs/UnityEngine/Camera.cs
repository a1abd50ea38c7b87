// Part of the stand-in for the Unity engine: Camera projection between screen, viewport and world.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

    public class Camera : Behaviour
    {
        /// <summary>
        /// Defaults to true here, unlike Unity, where a new camera is perspective.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float farClipPlane = 1000f;
        public float depth;
        [NonSerialized] float? fixedAspect;

        public bool isOrthoGraphic { get => orthographic; set => orthographic = value; }
        public float aspect
        {
            get => fixedAspect ?? (float)Screen.width / Screen.height;
            set => fixedAspect = value;
        }

        internal static IEnumerable<Camera> Enabled() =>
            Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Camera>()).Where(c => c.enabled);
        public static Camera main => Enabled().FirstOrDefault(c => c.gameObject.tag == "MainCamera");

        // Camera-space point (x right, y up, z forward) from a viewport point at distance z.
        Vector3 ViewportToCamera(Vector3 v)
        {
            float h = orthographicSize;
            // Always projects orthographically, even when orthographic is false, unlike Unity,
            // which then uses a perspective projection.
            return new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v) => transform.position + transform.rotation * ViewportToCamera(v);
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 v) => new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 c = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float h = orthographicSize;
            if (h == 0) h = 1e-6f;
            return new Vector3(c.x / (h * aspect) * 0.5f + 0.5f, c.y / h * 0.5f + 0.5f, c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));

        public Ray ViewportPointToRay(Vector3 v)
        {
            return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, 0f)), transform.forward);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
    }
}
