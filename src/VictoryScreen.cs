using UnityEngine;

// Marks the results scene: NetworkManager and AchievementViewer look for it to know that the
// victory screen is showing.
public class VictoryScreen : MonoBehaviour
{
}
