using UnityEngine;

/// <summary>
/// Something the garage sells; FGMenu charges its price when it is bought.
/// </summary>
[System.Serializable]
public class Item
{
	public int price;
}
/// <summary>
/// A paint or window film: the material goes into slot 0 of the renderer in model, one per car.
/// </summary>
[System.Serializable]
public class ColorItem : Item
{
	public Material material;
	public GameObject[] model;
}

[System.Serializable]
public class Spoiler : Item
{
	public GameObject model;
}
[System.Serializable]
public class SpringItem : Item
{
	/// <summary>
	/// Front and rear suspension target positions that LoadSpring applies for a preset index.
	/// </summary>
	public float front = 0.1f; public float rear = 0.1f;
}
