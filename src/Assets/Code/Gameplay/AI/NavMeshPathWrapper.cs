/*
 * Wraps either a Unity NavMeshPath that path queries fill in, or a fixed array of corner points
 * with a stored status, so callers read corners and status the same way. The parameterless
 * constructor creates the NavMeshPath and the array constructor leaves it null. Both getters
 * prefer the array whenever it is set.
 */
namespace Assets.Code.Gameplay.AI
{
    using UnityEngine;

    public class NavMeshPathWrapper
    {
        private NavMeshPath m_navPath;
        private Vector3[] m_path;
        private NavMeshPathStatus m_status;

        public NavMeshPathWrapper()
        {
            m_navPath = new NavMeshPath();
        }

        public NavMeshPathWrapper(Vector3[] path, NavMeshPathStatus status)
        {
            m_path = path;
            m_status = status;
        }

        /// <summary>
        /// Dropping the fixed array makes later reads of corners and status fall back to the
        /// NavMeshPath.
        /// </summary>
        public void ClearCorners()
        {
            if (m_navPath != null)
            {
                m_navPath.ClearCorners();
            }

            if (m_path != null)
            {
                m_path = null;
            }
        }

        public NavMeshPath NavPath
        {
            get
            {
                return m_navPath;
            }
        }

        public Vector3[] corners
        {
            get
            {
                if (m_path != null)
                {
                    return m_path;
                }

                // Reached only when no array is set, so the NavMeshPath made by the parameterless
                // constructor supplies the points.
                return m_navPath.corners;
            }
        }

        public NavMeshPathStatus status
        {
            get
            {
                if (m_path != null)
                {
                    return m_status;
                }

                return m_navPath.status;

            }
        }


    }
}
