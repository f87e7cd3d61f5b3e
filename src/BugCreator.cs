/*
 * Hands out features one at a time and turns each into bugs, one for the feature itself and one
 * per trait, which wait in a shared pool. GenerateNextFeature picks a random unused feature,
 * writes its starting values to ThingManager and adds the matching bugs. GrabBugFromPool removes a
 * random bug, and AddBugToPool takes back copies of fixed bugs. Awake must run before
 * GenerateNextFeature, because it fills the list of features still to implement.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class BugCreator : MonoBehaviour
    {
    public static BugCreator Instance;

    [System.Serializable]
    public struct Feature
        {
        public EThingType EThingType;
        public List<EThingTrait> EThingTraits;
        }

    [SerializeField]
    public List<Feature> BugTypes;

    List<Feature> _featuresLeftToImplement;

    [SerializeField]
    public List<Bug> BugPool = new List<Bug>();

    public bool DefaultTraits = false;

    public void Awake()
        {
        if (Instance == null)
            Instance = this;

        // A separate list, so removing implemented features leaves BugTypes intact for
        // FeatureList.
        _featuresLeftToImplement = new List<Feature>();

        foreach (Feature feature in BugTypes)
            _featuresLeftToImplement.Add(feature);
        }

    public List<EThingType> FeatureList()
        {
        List<EThingType> features = new List<EThingType>();

        foreach (Feature feature in BugTypes)
            features.Add(feature.EThingType);

        return features;
        }

    public void CreateFeatureAndBugs(Feature featureToCreate)
        {
        // Create values run from 1 to 10 and trait values from 2 to 8, since the upper bound is
        // excluded.
        int value = Random.Range(1, 11);
        ThingManager.Instance.AdjustTrait(featureToCreate.EThingType, EThingTrait.Create, value);
        BugPool.Add(new Bug(featureToCreate.EThingType, EThingTrait.Create, value));

        foreach (EThingTrait trait in featureToCreate.EThingTraits)
            {
            // With DefaultTraits set, traits are not written to ThingManager, and each trait bug
            // reuses the Create value as its current setting.
            if (!DefaultTraits)
                {
                value = Random.Range(2, 9);
                ThingManager.Instance.AdjustTrait(featureToCreate.EThingType, trait, value);
                }
            BugPool.Add(new Bug(featureToCreate.EThingType, trait, value));
            }
        }

    public Bug GrabBugFromPool()
        {
        if (BugPool.Count <= 0)
            return null;

        int random = Random.Range(0, BugPool.Count);
        Bug bug = BugPool[random];
        // Removal means each pooled bug is handed out once, until a copy is added back.
        BugPool.RemoveAt(random);

        return bug;
        }

    //Event for generating new bugs AND new features....
    public bool GenerateNextFeature()
        {
        if(_featuresLeftToImplement.Count > 0)
            {
            int random = Random.Range(0, _featuresLeftToImplement.Count);
            Feature feature = _featuresLeftToImplement[random];
            _featuresLeftToImplement.Remove(feature);

            CreateFeatureAndBugs(feature);

            return true;
            }
        return false;
    }

    public void AddBugToPool(Bug bug)
    {
        BugPool.Add(bug);
    }
    }
