/*
 * Holds one sound's clip, optional clip variations and playback settings, and chooses which clip
 * plays next. Initialize must run before GetClip or Clip is read, because it creates the variation
 * list from DefaultVariations and stores DefaultClip. GetClip then returns the single clip or
 * picks a variation in sequence, at random, or at random avoiding the previous pick, depending on
 * VariationType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

[Serializable]
public class SoundInfo  
{
    public enum SoundVariationType{
        None,
        Sequence,
        RandomInclusive,
        RandomExclusive
    }

    public AudioClip DefaultClip;
    [HideInInspector]
    public bool ClipSet = false;

    public List<AudioClip> DefaultVariations;
    [HideInInspector]
    public bool VariationsSet = false;

    AudioClip _clip;
    public AudioClip Clip {
        get {
            return GetClip();
        }

        // Unlike SetClip, the setter leaves ClipSet unchanged.
        set {
            _clip = value;
        }
    }

    public void SetClip(AudioClip clip)
    {
        _clip = clip;
        ClipSet = true;
    }

    List<AudioClip> _variations;

    public List<AudioClip> Variations{
        get{
            return _variations;
        }
    }

    public bool Loop;
    public AudioMixerGroup Mixer;
    public bool ModifyPitch = true;
    public float Volume = 1;


    [Range(-0.5f, 0.5f)]
    public float Pitch = 1;

    public SoundVariationType VariationType;
    int _currVariationIndex = 0;
    int _lastClipIndex = 0;


    public AudioClip GetClip()
    {
        AudioClip outClip = _clip;

        // An empty variation list switches VariationType to None for good, so the single clip is
        // used.
        if(Variations.Count <= 0){
            VariationType = SoundVariationType.None;
        }
        
        switch (VariationType)
        {
            case SoundVariationType.None:
                outClip = _clip;
                break;
            case SoundVariationType.Sequence:

                // Increments before reading, so with three variations the first calls return index
                // 1, then 2, then 0.
                _currVariationIndex++;

                if(_currVariationIndex >= Variations.Count){
                    _currVariationIndex = 0;
                }
                
                outClip = Variations[_currVariationIndex];

                break;
            case SoundVariationType.RandomInclusive:
                
                _currVariationIndex = UnityEngine.Random.Range(0, Variations.Count);
                outClip = Variations[_currVariationIndex];

                break;
            case SoundVariationType.RandomExclusive:
                
                _currVariationIndex = UnityEngine.Random.Range(0, Variations.Count);

                // Rerolls until the index differs from the previous pick; with one variation the
                // loop is skipped. Since _lastClipIndex starts at 0, the first pick also avoids
                // index 0.
                while (_currVariationIndex == _lastClipIndex && Variations.Count > 1)
                {
                    _currVariationIndex = UnityEngine.Random.Range(0, Variations.Count);
                }

                outClip = Variations[_currVariationIndex];

                break;
            default:
                break;
        }
        
        _lastClipIndex = _currVariationIndex;

        return outClip;

    }

    public void Initialize()
    {
        _variations = new List<AudioClip>();

        if(DefaultVariations.Count > 0){
            foreach(AudioClip clip in DefaultVariations){
                Variations.Add(clip);
            }
            VariationsSet = true;
        }

        if(DefaultClip != null){
            SetClip(DefaultClip);
            ClipSet = true;
        }

    }
}
