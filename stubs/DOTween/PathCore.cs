// Stand-in for DG.Tweening.Plugins.Core.PathCore (DOTween's path plugin): SaveGameData.cs imports the namespace but
// uses none of its types. A namespace only exists in a referenced assembly through a type, so the path's control
// point is here. (No `Path` class: it would clash with System.IO.Path in files that import both.)
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
    public struct ControlPoint
    {
        public Vector3 a;
        public Vector3 b;

        public ControlPoint(Vector3 a, Vector3 b)
        {
            this.a = a;
            this.b = b;
        }
    }
}
