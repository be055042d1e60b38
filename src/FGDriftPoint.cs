using UnityEngine;

/// <summary>
/// Sits on each drift point of a mode 0 level: the car driving through it counts it once, updates
/// the count, plays the collect sound and takes the point out of the scene.
/// </summary>
public class FGDriftPoint : MonoBehaviour
{
	bool collected;
	void OnTriggerEnter (Collider other)
	{
		if (collected || other.GetComponent<RCC_CarControllerV3>() == null)
		return;
		collected = true;
		FGGame game = FindObjectOfType<FGGame>();
		FGGame.completedDriftPoint += 1;
		game.SetDriftPointText();
		game.audioCollect.Play();
		Destroy(gameObject);
	}
}
