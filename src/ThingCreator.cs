/*
 * Spawns copies of prefab Things chosen by type. Each copy is placed at a random point just above
 * the camera's view with a random spin, and parented under ThingParent. Flowers are placed at
 * ground height instead. The type lookup table is built in Start, so dropping by type only works
 * after Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThingCreator : MonoBehaviour
{
    public List<Thing> ThingsReference;
    private Dictionary<EThingType, Thing> _thingsDictionary;
    public Transform ThingParent;

    public Camera MetaGameCamera;
    public Transform Ground;

    /// <summary>
    /// Two prefabs with the same Type make Dictionary.Add throw. A type with no prefab makes the
    /// lookup in DropThing throw.
    /// </summary>
    public void Start()
    {
        _thingsDictionary = new Dictionary<EThingType, Thing>();
        foreach (var thing in ThingsReference)
        {
            _thingsDictionary.Add(thing.Type, thing);
        }
    }
    
    private Vector3 GetDropPosition()
    {
        // Viewport x from -0.25 to 1.25 spreads spawns up to a quarter of the screen past each
        // side; y from 1.1 to 1.3 keeps them above the top edge.
        var viewportRandom = new Vector3(Random.Range(-0.25f, 1.25f), Random.Range(1.1f, 1.3f), 0);
        var worldRandom = MetaGameCamera.ViewportToWorldPoint(viewportRandom);
        
        return new Vector3(worldRandom.x, worldRandom.y,0f);
    }

    private Quaternion GetDropRotation()
    {
        return Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
    }
    
    public Thing DropThing(EThingType type)
    {
        return DropThing(_thingsDictionary[type]);
    }

    public Thing DropThing(Thing thing)
    {
        var spawnPosition = GetDropPosition();
        var spawnRotation = GetDropRotation();

        // Flowers keep the random x but are placed at the ground's height.
        if (thing.Type == EThingType.Flower)
        {
            spawnPosition.y = Ground.position.y;
            spawnRotation = new Quaternion(0,0,0,0);
        }
        
        return Instantiate(thing, 
            spawnPosition, 
            spawnRotation,
            ThingParent);
    }
}
