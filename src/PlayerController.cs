/*
 * Unity component that keeps a player's health, nameplate and alive flag, and passes setup, player
 * identity, death and round start to its MotionController. Awake writes the player enum's name to
 * the nameplate. Start initializes only when InitializeOnStart is set, and Initialize runs at most
 * once. Health clamps at zero, and reaching zero calls OnDeath, which acts only while IsAlive is
 * true.
 */
using InControl;
using TMPro;
using UnityEngine;

public class PlayerController : MonoBehaviour 
{
    public bool InitializeOnStart;
    public bool DefaultRight;
    private int _health;
    public int MaxHealth;
    public EPlayer Player;
    public TextMeshPro Nameplate;
    public MotionController MotionController;
    public ParticleSystem DeathEffect;

    [HideInInspector]
    public bool IsAlive;

    public bool IsAI { set => MotionController.IsAI = value; }


    private bool _initialized;


    public void Awake()
    {
        SetName(Player.ToString());
    }

    void Start() 
    {
        if (InitializeOnStart)
        {
            Initialize(DefaultRight);
        }
    }

    public void SetName(string name)
    {
        Nameplate.text = name;
    }

    public void Initialize(bool defaultRight)
    {
        if (_initialized)
        {
            return;
        }

        MotionController.Initialize(Player, defaultRight);
        _initialized = true;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetPlayer(EPlayer player)
    {
        Player = player;
        MotionController.SetPlayer(player);
    }

    public int Health { 
        get => _health;
        set
        {
            _health = value;

            // Negative values clamp to zero, so setting -3 stores 0; any value at or below zero
            // calls OnDeath, even when health was already 0.
            if (_health <= 0)
            {
                _health = 0;
            }

            if (_health <= 0)
            {
                OnDeath();
            }
        }
    }

    public void DecrementHealth()
    {
        --Health;
    }


    public void OnDeath() 
    {
        if (!IsAlive)
        {
            return;
        }

        Instantiate(DeathEffect).transform.position = transform.position;
        ScreenShake.Instance.SetShake();
        MotionController.OnDeath();
    }

    public void ResetPlayer()
    {
        // Health is set before IsAlive, so a MaxHealth of zero or less calls OnDeath while IsAlive
        // still holds its earlier value.
        Health = MaxHealth;
        IsAlive = true;
    }

    public void OnRoundStart()
    {
        MotionController.ChangeStates(EPlayerState.Neutral);
    }
}
