/*
 * Runs coroutines under string tags, so starting a tag again stops its previous run first. Init
 * must be called before any other method, since it creates the list and dictionary. The list keeps
 * every started coroutine, finished or not, until it is stopped; StopAllRoutines stops them all
 * and clears the tags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineHandler : MonoBehaviour
{
    List<Coroutine> _coroutines;

    Dictionary<string, Coroutine> _corDictionary;

    public void Init()
    {
        _coroutines = new List<Coroutine>();
        _corDictionary = new Dictionary<string, Coroutine>();
    }

    public void StartRoutine(string tag, System.Collections.IEnumerator routine)
    {
        if (!_corDictionary.ContainsKey(tag))
        {
            _corDictionary.Add(tag, AddRoutine(routine));
        }
        else
        {
            StopRoutine(_corDictionary[tag]);
            _corDictionary.Remove(tag);
            _corDictionary.Add(tag, AddRoutine(routine));
        }
    }

    private Coroutine AddRoutine(System.Collections.IEnumerator routine)
    {
        Coroutine cor = StartCoroutine(routine);
        _coroutines.Add(cor);
        return cor;
    }

    public void StopRoutine(string tag)
    {
        if (_corDictionary.ContainsKey(tag))
        {
            StopRoutine(_corDictionary[tag]);
            _corDictionary.Remove(tag);
        }
    }

    private void StopRoutine(Coroutine routine)
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }

        if (_coroutines.Contains(routine))
        {
            _coroutines.Remove(routine);
        }
    }

    public void StopAllRoutines()
    {
        // Walks backwards because StopRoutine removes entries from the list being iterated.
        for (int i = _coroutines.Count - 1; i >= 0; i--)
        {
            StopRoutine(_coroutines[i]);
        }
        _corDictionary.Clear();
    }


}
