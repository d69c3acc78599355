// Stand-in for the game engine's navigation agent (see README): with no navigation mesh, it moves
// straight toward its destination at its speed each frame.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        Vector3? m_destination;

        public float speed { get; set; } = 3.5f;

        public bool SetDestination(Vector3 target)
        {
            m_destination = target;
            return true;
        }

        void Update()
        {
            if (m_destination.HasValue)
                transform.position = Vector3.MoveTowards(transform.position, m_destination.Value, speed * Time.deltaTime);
        }
    }
}
