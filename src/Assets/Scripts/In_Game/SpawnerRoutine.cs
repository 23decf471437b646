using UnityEngine;

// A spawner that InGameController resets at the start of every round.
public abstract class SpawnerRoutine : MonoBehaviour
{
	/// <summary>
	/// called at the start of each round; it must put the spawner back to its round-start state.
	/// </summary>
	public abstract void ResetSpawner();
}
