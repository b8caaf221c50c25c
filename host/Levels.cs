// The start's stand-in for the game's Unity scenes: builds each level's objects as its scene would
// hold them, with blank placeholder art (textures and clips named after their fields).
using System;
using System.Reflection;
using UnityEngine;
using Pathfinding;
using RenmeNo.GameStateMachine;

public static class Levels
{
	public static void Register() {
		Engine.RegisterLevel("HHLevel0", BuildMenu);
		for (int level = 1; level <= 5; level++) {
			Engine.RegisterLevel("HHLevel" + level, () => BuildPlay(false));
		}
		Engine.RegisterLevel("HHLevel1MP", () => BuildPlay(true));
	}

	static GameObject Make(string name, string tag, Vector3 position, Transform parent = null) {
		GameObject go = new GameObject(name);
		if (tag != null) {
			go.tag = tag;
		}
		if (parent != null) {
			go.transform.parent = parent;
		}
		go.transform.position = position;
		return go;
	}

	static T Box<T>(GameObject go, Vector3 size) where T : Collider {
		T box = go.AddComponent<T>();
		box.size = size;
		return box;
	}

	// Blank art: every texture and clip field of the component gets a placeholder named after it.
	static void Placeholders(object component) {
		foreach (FieldInfo field in component.GetType().GetFields()) {
			if (field.FieldType == typeof(Texture) || field.FieldType == typeof(Texture2D)) {
				field.SetValue(component, new Texture2D(1, 1) { name = field.Name });
			} else if (field.FieldType == typeof(AudioClip)) {
				field.SetValue(component, new AudioClip() { name = field.Name });
			}
		}
	}

	static void BuildMenu() {
		GameObject music = Make("Music", null, Vector3.zero);
		music.AddComponent<Soundtrack>().gameMusicLoop = new AudioClip() { name = "gameMusicLoop" };

		GameData data = Make("GameData", null, Vector3.zero).AddComponent<GameData>();
		Placeholders(data);
		data.healthStatus = new Texture[10];
		for (int i = 0; i < data.healthStatus.Length; i++) {
			data.healthStatus[i] = new Texture2D(1, 1) { name = "healthStatus" + i };
		}
		data.silosStatus = new Texture[6];
		for (int i = 0; i < data.silosStatus.Length; i++) {
			data.silosStatus[i] = new Texture2D(1, 1) { name = "silosStatus" + i };
		}
		data.jump = new AudioClip[3];
		for (int i = 0; i < data.jump.Length; i++) {
			data.jump[i] = new AudioClip() { name = "jump" + i };
		}
		data.guiSkin = new GUISkin();
		data.guiSkin.customStyles = new GUIStyle[] { new GUIStyle() { name = "bannerStyle" }, new GUIStyle() { name = "bigBannerStyle" } };

		// The menu holds the Player too (after GameData, which his scripts read as they wake), so the
		// menu's New Game and Continue Game find him.
		Player(GrenadePrefab());
		Make("StateManager", null, Vector3.zero).AddComponent<StateManager>();

		GameObject warp = Make("AppWarp", null, Vector3.zero);
		warp.AddComponent<Listener>();
		warp.AddComponent<AppwarpInit>().remotePrefab = RemotePrefab();
	}

	// AppwarpInit.onBytes names a remote player on the TextMesh of his fourth child.
	static GameObject RemotePrefab() {
		GameObject remote = Engine.NewPrefab("RemotePlayer");
		remote.tag = "RemotePlayer";
		remote.AddComponent<Animator>();
		remote.AddComponent<Rigidbody>().useGravity = false;
		Box<BoxCollider>(remote, new Vector3(1, 2, 1));
		remote.AddComponent<RemoteThirdPersonSmooth>().grenade = GrenadePrefab();
		string[] children = { "Body", "Head", "Gun", "NameTag" };
		foreach (string child in children) {
			Make(child, null, Vector3.zero, remote.transform);
		}
		remote.transform.GetChild(3).gameObject.AddComponent<TextMesh>();
		return remote;
	}

	static GameObject GrenadePrefab() {
		GameObject grenade = Engine.NewPrefab("Grenade");
		grenade.tag = "Grenade";
		grenade.AddComponent<Rigidbody>();
		Box<BoxCollider>(grenade, new Vector3(0.3f, 0.3f, 0.3f));
		grenade.AddComponent<Grenade>().explosionPrefab = Engine.NewPrefab("Explosion").transform;
		return grenade;
	}

	// Every level holds a Player; the first one lives on, and a later level's copy destroys itself
	// before the rest of its scripts wake, so it comes first.
	static void Player(GameObject grenade) {
		GameObject player = Make("Player", "Player", new Vector3(0, 1, 0));
		player.layer = 8;
		player.AddComponent<PlayerCharacter>();
		Box<CharacterController>(player, new Vector3(1, 2, 1));
		// The body that FPSInputController keeps its grenades off too; its top is the player's pivot, 0.8 below
		// the camera where both throws start, as TouchController keeps its own off the first collider alone.
		Box<CapsuleCollider>(player, new Vector3(1, 1, 1)).center = new Vector3(0, -0.5f, 0);
		Rigidbody body = player.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.isKinematic = true;
		player.AddComponent<AudioSource>();
		GameObject camera = Make("Main Camera", null, new Vector3(0, 1.8f, 0), player.transform);
		camera.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseY;
		Make("GallinaPlayer", null, new Vector3(0, 1, 0), player.transform).AddComponent<Animator>();
		Make("Ads", null, new Vector3(0, 1, 0), player.transform).AddComponent<GoogleMobileAdsScript>();
		TouchController touch = player.AddComponent<TouchController>();
		touch.grenade = grenade;
		touch.cameraPivot = camera.transform;
		player.AddComponent<CharacterMotor>();
		player.AddComponent<FPSInputController>().projectile = grenade;
		player.AddComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseX;
		player.AddComponent<AppwarpPlayer>().enabled = false;
	}

	static void BuildPlay(bool online) {
		GameObject grenade = GrenadePrefab();
		GameObject rubble = Engine.NewPrefab("Rubble");
		GameObject smoke = Engine.NewPrefab("Smoke");

		Player(grenade);

		if (online) {
			Make("MPSceneSetup", null, Vector3.zero).AddComponent<MPSceneSetup>();
		} else {
			Make("SceneSetup", null, Vector3.zero).AddComponent<SceneSetup>();
		}

		GameObject bot = Make("ChickenBot", null, new Vector3(0, 1, 40));
		bot.AddComponent<UnityReferenceHelper>();
		bot.AddComponent<Seeker>();
		// The bot's own gravity stands its pivot 0.2 above the ground: its body rises from its feet.
		Box<CharacterController>(bot, new Vector3(1, 1.6f, 1)).center = new Vector3(0, 0.8f, 0);
		Make("GallinaBot", null, new Vector3(0, 1, 40), bot.transform).AddComponent<Animator>();
		bot.AddComponent<NPCChickenController>().grenade = grenade;

		// Bot spawn points lie farther from the player's than the largest sight radius (30).
		Make("BotSpawnPoint", "BotSpawnPoint", new Vector3(40, 1, 40));
		Make("BotSpawnPoint", "BotSpawnPoint", new Vector3(-40, 1, -40));
		Make("PlayerSpawnPoint", "PlayerSpawnPoint", new Vector3(0, 1, 0));
		Vector3[] wanderPoints = { new Vector3(30, 1, 30), new Vector3(-30, 1, 30), new Vector3(30, 1, -30), new Vector3(-30, 1, -30), new Vector3(0, 1, 25), new Vector3(0, 1, -25) };
		foreach (Vector3 point in wanderPoints) {
			Make("WandarPoint", "WandarPoint", point);
		}

		// Four silos around the player's spawn, one each way, so each can be aimed at by turning.
		Vector3[] silos = { new Vector3(0, 4, 10), new Vector3(10, 4, 0), new Vector3(0, 4, -10), new Vector3(-10, 4, 0) };
		for (int i = 0; i < silos.Length; i++) {
			GameObject silo = Make("Silo" + (i + 1), "Target", silos[i]);
			Box<BoxCollider>(silo, new Vector3(3, 8, 3));
			silo.AddComponent<MeshRenderer>();
			Target target = silo.AddComponent<Target>();
			target.targetId = i + 1;
			target.brokenAlter = rubble;
			target.brokenSmokeParticle = smoke;
			target.destroySound = new AudioClip() { name = "destroySound" };
		}
		Box<BoxCollider>(Make("Recharger", "Recharger", new Vector3(5, 1, 5)), new Vector3(2, 2, 2));
		Box<BoxCollider>(Make("Healer", "Healer", new Vector3(-5, 1, 5)), new Vector3(2, 2, 2));
		Box<BoxCollider>(Make("Ground", null, new Vector3(0, -0.5f, 0)), new Vector3(100, 1, 100));
		Vector3[] borders = { new Vector3(0, 2, 50), new Vector3(0, 2, -50), new Vector3(50, 2, 0), new Vector3(-50, 2, 0) };
		for (int i = 0; i < borders.Length; i++) {
			Box<BoxCollider>(Make("MapBorder", "MapBorder", borders[i]), i < 2 ? new Vector3(100, 4, 1) : new Vector3(1, 4, 100));
		}

		string[] touchTextures = { "pad", "outline", "JumpBtn", "FireBtn" };
		foreach (string name in touchTextures) {
			Make(name, null, Vector3.zero).AddComponent<GUITexture>();
		}
		Make("Music", null, Vector3.zero).AddComponent<Soundtrack>().gameMusicLoop = new AudioClip() { name = "gameMusicLoop" };
	}
}
