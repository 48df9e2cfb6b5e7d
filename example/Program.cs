// Plays Unity's part for the game's scripts: builds the scene from code, wires it through the serialized
// fields as the Inspector would, and runs frames on the stand-in engine of stubs/.
using System.Linq;
using EZCameraShake;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Builds the scene and runs it; tests call Build directly, then read Mixer and Nodes.
/// </summary>
public static class Example
{
    /// <summary>
    /// Cells per side. The Integrity slider's maximum is Size * Size * 10 = 250, which is ten for
    /// each of the 25 nodes, and each node's maxHealth is also 10.
    /// </summary>
    public const int Size = 5;
    /// <summary>
    /// Kept so that tests can read back the values AudioManager writes into it.
    /// </summary>
    public static AudioMixer Mixer;
    /// <summary>
    /// Indexed i * Size + j, where i steps along x and j steps along y, so Nodes[6] is cell (1, 1)
    /// at (-1.2, -1.2).
    /// </summary>
    public static GameObject[] Nodes;

    /// <summary>
    /// Places the object at (x, y) before parenting it, and the stub's SetParent leaves that world
    /// position unchanged. A collider is added only when the radius is positive.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x, float y, float radius = 0)
    {
        GameObject item = new GameObject(name);
        item.transform.position = new Vector3(x, y, 0);
        item.transform.SetParent(parent);
        if (radius > 0) item.AddComponent<Collider>().radius = radius;
        return item;
    }

    /// <summary>
    /// The range is set before the value because the slider clamps to its current range. The slider
    /// therefore starts at its maximum, which is 0 on the -80..0 volume sliders.
    /// </summary>
    static Slider MakeSlider(string name, float maxValue, float minValue = 0)
    {
        Slider slider = new GameObject(name).AddComponent<Slider>();
        slider.minValue = minValue;
        slider.maxValue = maxValue;
        slider.value = maxValue;
        return slider;
    }

    /// <summary>
    /// Builds an enemy template that is outside the scene, so its scripts get no Awake or Start.
    /// The hidden blowUp child lies inside the template, so each clone's field is redirected to
    /// that clone's own child. The counter field keeps pointing at the shared template.
    /// </summary>
    static GameObject Enemy<T>(string name, Color color, GameObject counter) where T : Decoy, new()
    {
        GameObject enemy = Engine.Prefab(name);
        Material material = new Material();
        material.SetColor("Color_C84FE271", color);
        enemy.AddComponent<MeshRenderer>().sharedMaterial = material;
        enemy.AddComponent<Animation>();
        enemy.AddComponent<Collider>();
        T script = enemy.AddComponent<T>();
        Engine.Set(script, "lowHealthColor", new Color(1, 0, 0));
        Engine.Set(script, "frozenColor", new Color(0, 1, 1));
        Engine.Set(script, "counter", counter);
        GameObject blowUp = Make("BlowUp", enemy.transform, 0, 0);
        blowUp.SetActive(false);
        Engine.Set(script, "blowUp", blowUp);
        return enemy;
    }

    /// <summary>
    /// Every Engine.Set here runs before the first Engine.Step, so Start sees all fields wired.
    /// Awake and OnEnable run earlier, inside AddComponent for objects already in the scene, before
    /// their fields are set.
    /// </summary>
    public static void Build()
    {
        new GameObject("Camera").AddComponent<CameraShaker>();
        Slider integrity = MakeSlider("Integrity", Size * Size * 10);
        Slider health = MakeSlider("Health", 1000);

        // The counter-shot template needs a Rigidbody because the stub engine checks overlaps only
        // for pairs where at least one side has a body.
        GameObject counter = Engine.Prefab("Counter");
        counter.AddComponent<TargetPlayer>();
        counter.AddComponent<Rigidbody>();
        counter.AddComponent<Collider>().radius = 0.3f;
        GameObject interrupt = Engine.Prefab("Interrupt");
        interrupt.AddComponent<Send>();
        interrupt.AddComponent<Rigidbody>();
        interrupt.AddComponent<Collider>().radius = 0.2f;
        GameObject fireWall = Engine.Prefab("FireWall");
        fireWall.tag = "FireWall";
        fireWall.AddComponent<Collider>().radius = 1.5f;

        // The grid's cells are 1.2 apart around (0, 0); the player sits below it and fires up.
        GameObject player = Make("Player", null, 0, -6, 1.5f);
        CoreController core = player.AddComponent<CoreController>();
        Engine.Set(core, "health", health);
        player.AddComponent<AudioSource>();
        Shoot shoot = player.AddComponent<Shoot>();
        Engine.Set(shoot, "fireWall", fireWall);
        Engine.Set(shoot, "interuptPrefab", interrupt);
        Engine.Set(shoot, "interuptQueue", Make("InteruptQueue", null, 0, 0).transform);
        // Makes a child of the player at world (x, y), turned by turn degrees about z, and stores
        // it in the Shoot field of the same name. A turn of +15 tilts its up axis to (-0.26,
        // 0.97), leaning left.
        void Muzzle(string field, float x, float y, float turn = 0)
        {
            Transform muzzle = Make(field, player.transform, x, y).transform;
            muzzle.Rotate(Vector3.forward, turn);
            Engine.Set(shoot, field, muzzle);
        }
        Muzzle("muzzle", 0, -5);
        Muzzle("fireWallMuzzle", 0, -4);
        Muzzle("muzzleLeft", -1.2f, -5);
        Muzzle("muzzleRight", 1.2f, -5);
        Muzzle("muzzleLeftSpread", -0.6f, -5, 15);
        Muzzle("muzzleRightSpread", 0.6f, -5, -15);

        GameObject data = Make("Data", null, 0, 0);
        DistributeData distribute = data.AddComponent<DistributeData>();
        // The nodes are placed by world position, so Bits' own position does not shift them.
        Transform bits = Make("Bits", null, 2.6f, 2.6f).transform;
        Nodes = new GameObject[Size * Size];
        // Worked: i and j run 0..4, giving x and y of -2.4, -1.2, 0, 1.2 and 2.4. Column i = 2
        // therefore lies on x = 0, in line with the main muzzle.
        for (int i = 0; i < Size; i++)
            for (int j = 0; j < Size; j++)
            {
                GameObject node = Make("Node", bits, -2.4f + 1.2f * i, -2.4f + 1.2f * j);
                node.AddComponent<SpriteRenderer>().color = new Color(0, 1, 0);
                DataIntegrity integrityOfNode = node.AddComponent<DataIntegrity>();
                Engine.Set(integrityOfNode, "maxHealth", 10f);
                Engine.Set(integrityOfNode, "lowHealthColor", new Color(1, 0, 0));
                Nodes[i * Size + j] = node;
            }
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        Engine.Set(manager, "dataManager", distribute);
        Engine.Set(manager, "shooter", shoot);
        Engine.Set(distribute, "nodes", Nodes);
        Engine.Set(distribute, "integrity", integrity);
        Engine.Set(distribute, "virusPrefab", Enemy<Virus>("Virus", new Color(1, 0, 1), counter));
        Engine.Set(distribute, "decoyPrefab", Enemy<Decoy>("Decoy", new Color(1, 1, 0), counter));
        Engine.Set(distribute, "manager", manager);
        Engine.Set(distribute, "size", Size);
        Engine.Set(distribute, "gap", 0.2f);
        Engine.Set(distribute, "bitsParent", bits);
        Engine.Set(distribute, "virusParent", Make("Viruses", null, 0, 0).transform);
        Engine.Set(distribute, "particleHome", Make("Particles", null, 0, 0).transform);
        Engine.Set(distribute, "player", core);

        Mixer = new AudioMixer();
        AudioManager audio = new GameObject("Audio").AddComponent<AudioManager>();
        Engine.Set(audio, "sfx", Mixer);
        Engine.Set(audio, "SFXSlider", MakeSlider("SFXSlider", 0, -80));
        Engine.Set(audio, "MusicSlider", MakeSlider("MusicSlider", 0, -80));
        Engine.Set(audio, "sfxToggle", new GameObject("SFXToggle").AddComponent<Toggle>());
        Engine.Set(audio, "musicToggle", new GameObject("MusicToggle").AddComponent<Toggle>());
    }

    /// <summary>
    /// The first argument, if given, is a count of seconds and must parse as an int. Each loop runs
    /// one second as 60 frames of 1/60 s and then logs the state.
    /// </summary>
    public static void Main(string[] args)
    {
        int seconds = args.Length > 0 ? int.Parse(args[0]) : 20;
        Build();
        Slider integrity = GameObject.Find("Integrity").GetComponent<Slider>();
        Slider health = GameObject.Find("Health").GetComponent<Slider>();
        for (int second = 1; second <= seconds; second++)
        {
            Engine.Run(1);
            Debug.Log($"{second,3} s: integrity {integrity.value,5:0.0}, viruses active {DistributeData.virusesActive}, " +
                      $"nodes up {Nodes.Count(n => n.activeSelf)}, level {VirusAttributes.currentLevel}, health {health.value}");
        }
    }
}
