/*
 * Drives one round of the meta game: it schedules feature and bug generation, sends the down-arrow
 * submit to the bug queue and runs builds that apply closed fixes. The round ends at zero damage
 * or when the release timer runs out. Start launches the timer and both generation coroutines.
 * Update polls for game over, submit input and a stopped bug generator. SubmitButtonAction,
 * StartBuild and FinishBuild then chain builds for as long as fixes keep arriving. EndGame
 * computes the score, names the game and fills the review screen, and after a short delay any key
 * restarts.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using InControl;

public class BugInterfaceController : MonoBehaviour
    {
    public float BuildTime = 2f;
    public float FeatureCreationDelay = 5f;
    public float BugGenerationDelay = 3f;

    public MetaGamePlayerController MetaGamePlayer;
    public BugQueueManager BugQueueManager;
    public BugUIHandler BugUIHandler;

    public TextMeshProUGUI PendingBugCounter;
    public SliderControl TimeRemaining;
    public SliderControl DamageBar;
    public SliderControl BuildProgress;

    public GameObject TVObject;
    public GameObject GameOverScreeen;
    public TextMeshProUGUI FinalScoreText;
    public TextMeshProUGUI ReleaseStatusText;
    public List<TextMeshProUGUI> GameReviewText;
    public List<string> GameReviewTitles;
    public List<string> GameReviews;

    public List<string> GameNameFormats = new List<string>() { "The Legend of {0} {1}"};

    public SliderControl BugFixSlider;
    public SliderControl QueuedBugSLider;

    public TextMeshProUGUI BugFixText;
    public TextMeshProUGUI BugQueText;

    public float ReleaseDuration = 30f;

    bool _building;
    /// <summary>
    /// Acts as health, counting down from 100; DamageBar animates toward it, and the game ends when
    /// it reaches 0.
    /// </summary>
    float _damage = 100f;
    Bug _activeBug;
    Bug _bugBeingFixed;
    bool _endGame;
    bool _canRestart;

    Coroutine _generateFeatureRoutine;
    /// <summary>
    /// Null means no bug generation is scheduled; Update relies on this to restart generation once
    /// the pool refills.
    /// </summary>
    Coroutine _generateNewBug;

    public MotionController Player;

    /// <summary>
    /// Updates game instructions and plays VO
    /// </summary>
    public void UpdateDescription()
        {
        // Compares references, so the description is spoken only when the bug at the front of the
        // queue changes.
        if (_activeBug != BugQueueManager.GetCurrentBug())
            {
            _activeBug = BugQueueManager.GetCurrentBug();
            MetaGamePlayer.SayThing(BugQueueManager.GetCurrentBug() != null ? BugQueueManager.GetCurrentBug().GetBugDescription() : " ");
            }
        }

    public void Start()
        {
        _damage = 100f;
        DamageBar.Slider.value = _damage;
        TVObject.SetActive(true);
        GameOverScreeen.SetActive(false);
        UpdateBugInInterface();
        UpdatePendingBugCounter();
        BugUIHandler.UpdateActiveBug(BugQueueManager.GetCurrentBug());
        MetaGamePlayer.SayThing("Not really much of a game....");
        // SmoothSetValue takes a duration, a target value and a callback, so the timer slides to 0
        // over ReleaseDuration seconds and then calls EndTimer.
        TimeRemaining.SmoothSetValue(ReleaseDuration, 0f, EndTimer);

        BugFixText.text = "Waiting for new build!";

        // The first feature arrives after 1 second and the first bug after 3; the configurable
        // delays apply after that.
        _generateFeatureRoutine = StartCoroutine(DelayFeatureCreation(1f));
        _generateNewBug = StartCoroutine(DelayBugGeneration(3f));

        Player = FindObjectOfType<MotionController>();
    }

    public void EndTimer()
        {
        if (!_endGame)
            EndGame();
        }

    public void SubmitButtonAction()
        {
        if (_activeBug != null)
            {
            // The bug's Ignore flag decides whether it is requeued or closed; either way the
            // interface is refreshed and a build is attempted.
            if (_activeBug.Ignore)
                {
                BugQueueManager.IgnoreBug();
                }
            else
                {
                BugQueueManager.SubmitBugFix();
                }

            UpdateBugInInterface();
            UpdateDescription();
            UpdatePendingBugCounter();

            _bugBeingFixed = BugQueueManager.GetCurrentBug();
            StartBuild();
            }
        }

    public void UpdatePendingBugCounter()
        {
        // Counts the bugs behind the one on screen: 3 active bugs show "Pending Bugs: 2", while 0
        // or 1 show nothing.
        PendingBugCounter.text = BugQueueManager.ActiveBugs.Count > 0
            ? BugQueueManager.ActiveBugs.Count == 1 ? "" : "Pending Bugs: " + (BugQueueManager.ActiveBugs.Count - 1)
            : "";
        }

    public void UpdateBugInInterface()
        {
        BugUIHandler.Bug = BugQueueManager.GetCurrentBug();
        BugUIHandler.UpdateActiveBug();
        }

    public void Update()
        {
        if (!_endGame)
            {
            if (DamageBar.Slider.value <= 0 || TimeRemaining.Slider.value <= 0)
                {
                EndGame();
                }
            else
                {
                if (Input.GetKeyDown(KeyCode.DownArrow))
                    SubmitButtonAction();

                // Restarts generation after the chain stopped on an empty pool and resolved bugs
                // have since added copies back.
                if (_generateNewBug == null && BugCreator.Instance.BugPool.Count > 0)
                    {
                    _generateNewBug = StartCoroutine(DelayBugGeneration(BugGenerationDelay));
                    }
                }
            }
        else if(_canRestart)
            {
            // Stays inert until WaitUntilPlayerCanRestart has passed.
            if (InputManager.AnyKeyIsPressed)
                {
                _canRestart = false;
                SceneManager.LoadScene("FinalScene");
                }
            }
        }

    public string CreateGameName(Bug mostDifficultBug)
        {
        // Without a completed bug, the name uses random enum values by index: type 0 to 4 and
        // trait 0 to 3.
        EThingType type = mostDifficultBug != null ? mostDifficultBug.Type : (EThingType)Random.Range(0, 5);
        EThingTrait trait = mostDifficultBug != null ? mostDifficultBug.Trait : (EThingTrait)Random.Range(0, 4);

        int gameNameFormat = Random.Range(0, GameNameFormats.Count);

        return string.Format(GameNameFormats[gameNameFormat], type, trait);
        }

    public void EndGame()
        {
        Debug.Log("EndGame");
        _endGame = true;

        // Reading the slider tells a timeout, which counts as shipping, apart from running out of
        // damage, which does not.
        bool timeOut = TimeRemaining.Slider.value <= 0f;
        if (_generateNewBug != null)
            StopCoroutine(_generateNewBug);

        // Example: 12 completed bugs on time with 2 critical bugs still active score (12 + 25 - 2)
        // * 10000 = 350000; ending on damage instead gives (12 - 20 - 2) * 10000 = -100000.
        int score = BugQueueManager.CompletedBugs.Count + (timeOut ? 25 : -20);
        int criticalBugs = 0;

        foreach(Bug bug in BugQueueManager.ActiveBugs)
            {
            if (bug.Critical)
                criticalBugs++;
            }

        // Highest Damage wins, and a tie keeps the earliest completed bug.
        Bug mostDifficultBug = null;
        if (BugQueueManager.CompletedBugs.Count > 0)
            {
            mostDifficultBug = BugQueueManager.CompletedBugs[0];
            foreach (Bug bug in BugQueueManager.CompletedBugs)
                {
                if (bug.Damage > mostDifficultBug.Damage)
                    mostDifficultBug = bug;
                }
            }

        string gameName = CreateGameName(mostDifficultBug);

        string shipStatus = timeOut ? $"{gameName} \n was released with {criticalBugs} critical bugs" : "UNSHIPPABLE GARBAGE!!";
        FinalScoreText.text = $"Score: {(score - criticalBugs) * 10000}";
        ReleaseStatusText.text = shipStatus;

        List<int> ignoreList = new List<int>();
        List<int> ignoreReviewTitleList = new List<int>();

        foreach (TextMeshProUGUI review in GameReviewText)
            {
            int reviewIndex = Random.Range(0, GameReviews.Count);
            // Redraws until an unused index comes up so that each review differs, which needs at
            // least as many GameReviews and GameReviewTitles as review fields.
            while(ignoreList.Contains(reviewIndex))
                reviewIndex = Random.Range(0, GameReviews.Count);

            ignoreList.Add(reviewIndex);

            string reviewText = string.Empty;
            // Entry 0 is never shown as text; it becomes a random score from -1000 to 999 out of
            // 10.
            if (reviewIndex == 0)
                reviewText = $"{Random.Range(-1000, 1000)} / 10!";
            else
                reviewText = GameReviews[reviewIndex];

            int reviewTitle = Random.Range(0, GameReviewTitles.Count);
            while (ignoreReviewTitleList.Contains(reviewTitle))
                reviewTitle = Random.Range(0, GameReviewTitles.Count);
            ignoreReviewTitleList.Add(reviewTitle);

            review.text = GameReviewTitles[reviewTitle] + ":\n \"" + reviewText + "\"";
            }

        TVObject.SetActive(false);
        GameOverScreeen.SetActive(true);

        MetaGamePlayer.ShutTheHellUp();
        Player.AllowInputs = false;

        StartCoroutine(WaitUntilPlayerCanRestart());
        }

    IEnumerator WaitUntilPlayerCanRestart()
        {
        yield return new WaitForSeconds(1.5f);
        _canRestart = true;
        }

    public void StartBuild()
        {
        // Only one build runs at a time; fixes closed during a build wait in ClosedBugs until
        // FinishBuild starts the next one.
        if (!_building && BugQueueManager.ClosedBugs.Count > 0)
            {
            _building = true;
            BugFixText.text = $"{BugQueueManager.ClosedBugs.Count} Fix(es) Being Applied";
            // Moves the closed bugs into BugFixesInNewBuild, which ApplyDamage and
            // ResolveBugsInBuild read once the progress bar fills.
            BugQueueManager.InitiateBuild();
            BugFixSlider.Slider.value = 0;

            BugFixSlider.SmoothSetValue(BuildTime, 100f, FinishBuild);
            }
        }

    public void FinishQueueBugs()
        {
        QueuedBugSLider.Slider.value = 0;
        }

    public void FinishBuild()
        {
        BugFixSlider.Slider.value = 0;
        // Must come before ResolveBugsInBuild, which clears the list this damage is computed from.
        ApplyDamage();
        BugQueueManager.ResolveBugsInBuild();
        BugFixText.text = "Waiting for new build!";
        _building = false;

        if (BugQueueManager.ClosedBugs.Count > 0)
            StartBuild();
        }

    public void ApplyDamage()
        {
        float damage = BugQueueManager.GetTotalDamage(BugQueueManager.BugFixesInNewBuild);
        _damage -= damage;

        // The bar eases to the new value over one second before FinishDamage checks for game over.
        DamageBar.SmoothSetValue(1f, _damage, FinishDamage);
        }

    public void FinishDamage()
        {
        // The _endGame guard stops a second EndGame when Update or the timer has already ended the
        // game.
        if (_damage <= 0 && !_endGame)
            EndGame();
        }

    public IEnumerator DelayFeatureCreation(float time)
        {
        yield return new WaitForSeconds(time);
        // Reschedules itself every FeatureCreationDelay seconds until BugCreator has no features
        // left.
        if (BugCreator.Instance.GenerateNextFeature())
            {
            _generateFeatureRoutine = StartCoroutine(DelayFeatureCreation(FeatureCreationDelay));
            }
        }

    public IEnumerator DelayBugGeneration(float time)
        {
        yield return new WaitForSeconds(time);
        BugQueueManager.GenerateNewBug();
        BugUIHandler.UpdateActiveBug(BugQueueManager.GetCurrentBug());
        UpdateDescription();
        UpdatePendingBugCounter();
        // Clearing the handle when the pool is empty is what lets Update restart the chain later.
        _generateNewBug = BugCreator.Instance.BugPool.Count > 0 ? StartCoroutine(DelayBugGeneration(BugGenerationDelay)) : null;
        }
    }
