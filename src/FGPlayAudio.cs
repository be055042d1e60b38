/*
 * Plays the assigned AudioSource whenever PlayAudio is called.
 */
using UnityEngine;

public class FGPlayAudio : MonoBehaviour
{
    public AudioSource audioSource;

    public void PlayAudio()
    {
        audioSource.Play();
    }
}
