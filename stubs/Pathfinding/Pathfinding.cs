// Stand-in for the A* Pathfinding Project (namespace Pathfinding; outside library, not served by NuGet):
// AstarPath, Seeker, AILerp, Path/ABPath, GraphMask, as the project calls them. Plain: there are no graphs,
// so every point is reachable, a path is the straight line to its end, and Seeker.StartPath answers at once.
// AILerp moves its transform toward the destination at speed units a second on the engine's frame while
// canMove, turns to face the way it goes (onCalcRotation), and fires onReachDestination once on arrival.
using System;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path { }

    public class ABPath : Path
    {
        public Vector3 endPoint;
    }

    public struct GraphMask
    {
        internal string graphName;

        public static GraphMask FromGraphName(string graphName) { return new GraphMask { graphName = graphName }; }
    }

    public class AstarPath : MonoBehaviour
    {
        /// <summary>Rebuilds the graphs; with no graphs here there is nothing to rebuild.</summary>
        public void Scan() { }
    }

    public class Seeker : MonoBehaviour
    {
        public GraphMask graphMask;

        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            var p = new ABPath { endPoint = end };
            if (callback != null) callback(p);
            return p;
        }
    }

    public class AILerp : MonoBehaviour
    {
        public float speed = 3;
        public bool canMove = true;
        /// <summary>Project addition: the object whose facing follows the movement (set by the caller).</summary>
        public Transform rotateObj;
        public event Action onReachDestination;
        public event Action<Quaternion> onCalcRotation;

        Vector3 _destination;
        bool _hasDestination, _reached;

        public Vector3 destination
        {
            get { return _destination; }
            set
            {
                _destination = value;
                _hasDestination = true;
                _reached = false;
            }
        }

        /// <summary>Asks for a path to the destination; the straight line needs no search.</summary>
        public void SearchPath() { _reached = false; }

        void Update()
        {
            if (!canMove || !_hasDestination || _reached) return;
            Vector3 pos = transform.position;
            Vector3 to = _destination - pos;
            float dist = to.magnitude;
            float step = speed * Time.deltaTime;
            if (dist > 0.0001f)
            {
                Vector3 dir = to / dist;
                if (onCalcRotation != null) onCalcRotation(Quaternion.LookRotation(dir, Vector3.back));
            }
            if (step >= dist)
            {
                transform.position = _destination;
                _reached = true;
                if (onReachDestination != null) onReachDestination();
            }
            else transform.position = pos + to * (step / dist);
        }
    }
}
