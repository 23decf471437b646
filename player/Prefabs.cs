/*
 * Builds every prefab once at start-up inside Asset, which sets PlayerLoop.assetMode while the
 * builder runs and restores the previous value even if it throws. The five in-game and five menu
 * spiders are registered with Resources under paths numbered by spider id. The other prefabs are
 * kept in static fields. Each builder lays out the child names, layers, tags and colliders that
 * scripts look up, such as SpiderPhysicalBody, AccessoryNode and Web Connection Point.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static Build;

// The prefabs: assets outside every scene, copied by Instantiate. Those the scripts load by path are
// registered with Resources.
static class Prefabs
{
	public static GameObject Fly, TutorialFly, Grass, BGTile, AccessoryItem, LeaderboardRow, FacebookRow;
	public static GameObject[] GrassLayers = new GameObject[3];

	static GameObject Asset(Func<GameObject> make)
	{
		// Restoring the saved flag rather than false lets Asset calls nest.
		bool was = PlayerLoop.assetMode;
		PlayerLoop.assetMode = true;
		try { return make(); }
		finally { PlayerLoop.assetMode = was; }
	}

	// a blank accessory model
	public static GameObject Model(string name) => Asset(() => Obj(name, null));

	public static void Create()
	{
		// n runs from 0 to 4, matching the five slots of SpiderService.activeSpiders.
		for (int n = 0; n < 5; n++)
		{
			int spider = n;
			Resources.Register("Spiders/InGame/Spider" + n, Asset(() => InGameSpider(spider)));
			Resources.Register("Spiders/MainMenu/MainMenuSpider" + n, Asset(() => MainMenuSpider(spider)));
		}
		Fly = Asset(() => MakeFly("Fly"));
		TutorialFly = Asset(() => MakeFly("TutorialFly"));
		Grass = Asset(MakeGrass);
		for (int i = 0; i < 3; i++)
		{
			int layer = i;
			// Grass layers are stretched 20 times in x, and the background tile 40 times.
			GrassLayers[i] = Asset(() => { GameObject g = Obj("GrassLayer" + (layer + 1), null); g.transform.localScale = new Vector3(20, 1, 1); return g; });
		}
		BGTile = Asset(() => { GameObject g = Obj("BGTile", null); g.transform.localScale = new Vector3(40, 1, 1); return g; });
		AccessoryItem = Asset(MakeAccessoryItem);
		LeaderboardRow = Asset(() => MakeRow("LeaderboardRow", false));
		FacebookRow = Asset(() => MakeRow("FacebookRow", true));
	}

	static GameObject InGameSpider(int n)
	{
		GameObject root = Obj("Spider" + n, null);
		int spiderLayer = LayerMask.NameToLayer("Spider");

		GameObject body = Obj("SpiderPhysicalBody", root.transform, spiderLayer);
		// The physical body carries the tag, the Spider layer, the physics components, the
		// collider and the sound sources. The model and the fur are its siblings, not its
		// children.
		body.tag = "SpiderPhysicalBody";
		body.Add<Rigidbody>(r => { r.mass = 5f; r.drag = 0.1f; });
		body.Add<ConstantForce>();
		body.Add<SphereCollider>(c => c.radius = 0.6f);
		Sound(body, "AudioWebShoot", "AudioKingReturn", "AudioFall", "AudioScared1", "AudioScared2", "AudioScared3",
			"AudioEat1", "AudioEat2", "AudioEat3", "AudioFlyout1", "AudioFlyout2", "AudioFlyout3", "AudioFlyout4");

		Transform model = Obj("SpiderModel", root.transform, spiderLayer).transform;
		GameObject head = Obj("SpiderHead", model, spiderLayer);
		head.Add<Animator>();
		Transform bodyBone = Obj("b_body", Obj("b_base", head.transform, spiderLayer).transform, spiderLayer).transform;
		// AccessoryNode hangs under the head's b_base/b_body bones, 0.5 units up, so a worn
		// accessory moves with the head.
		Transform accessoryNode = Obj("AccessoryNode", bodyBone, new Vector3(0, 0.5f, 0)).transform;
		Obj("SpiderLegs", model, spiderLayer).Add<Animator>();
		Obj("b_webend", Obj("b_webstart", Obj("web", model, spiderLayer).transform, spiderLayer).transform, spiderLayer);

		GameObject fur = Obj("SpiderFur", root.transform, spiderLayer);
		fur.Add<Animator>();
		fur.Add<SpiderFurAnimationUtil>();
		Obj("Particles", fur.transform, spiderLayer).SetActive(false);

		// Swing energy starts full, at 10 of 10.
		ValueAttributeUtil energy = Obj("SwingEnergy", root.transform).Add<ValueAttributeUtil>(v => { v.maximumValue = 10f; v.initialValue = 10f; });
		root.Add<Spider>(s =>
		{
			s.accessoryNode = accessoryNode;
			s.animatorSpeedPerSpiderSpeed = 1f;
			s.remainingSwingEnergryAttribute = energy;
		});
		return root;
	}

	static GameObject MainMenuSpider(int n)
	{
		GameObject root = Obj("MainMenuSpider" + n, null);
		root.Add<UIAnimationUtil>();
		root.Add<Animator>();
		GameObject model = Obj("Model", root.transform);
		model.Add<Animator>();
		Transform accessoryNode = Obj("AccessoryNode", model.transform).transform;
		root.Add<MainMenuSpiderModel>(m => m.accessoryNode = accessoryNode);
		return root;
	}

	static GameObject MakeFly(string name)
	{
		// The root is on the Fly layer and holds the collider, which is how GameHost.Show
		// recognises flies.
		GameObject fly = Obj(name, null, LayerMask.NameToLayer("Fly"));
		fly.Add<SphereCollider>(c => c.radius = 0.5f);
		fly.Add<Rigidbody>(r => { r.isKinematic = true; r.useGravity = false; });
		// The halo sits on the body bone and starts switched off.
		Obj("b_body", Obj("b_base", fly.transform).transform).Add<Halo>(h => h.enabled = false);
		return fly;
	}

	// a grass stalk 10 units high; the web connects to its tip
	static GameObject MakeGrass()
	{
		int grassLayer = LayerMask.NameToLayer("Grass");
		GameObject grass = Obj("Grass", null, grassLayer);
		// The box covers the whole 10-unit stalk: height 10 centred at y 5, so it spans from the
		// root to the tip.
		grass.Add<BoxCollider>(c => { c.size = new Vector3(0.2f, 10f, 1f); c.center = new Vector3(0, 5f, 0); });
		GameObject stalk = Obj("b_grass1", grass.transform, grassLayer);
		GameObject tip = Obj("Web Connection Point", stalk.transform, grassLayer);
		// The tip sits at the top of the stalk, 10 units up, and has its own sphere collider.
		tip.transform.localPosition = new Vector3(0, 10f, 0);
		tip.Add<SphereCollider>(c => c.radius = 0.5f);
		return grass;
	}

	static GameObject MakeAccessoryItem()
	{
		RectTransform item = UI("AccessoryItem", null, new Vector2(100, 100));
		item.gameObject.Add<Image>();
		item.gameObject.Add<Button>();
		Picture("PropImage", UI("ImageContainer", item, new Vector2(80, 80)));
		// The NEW and ACTIVE labels start hidden above and below the picture.
		Label("New", item, "NEW", new Vector2(0, 40)).gameObject.SetActive(false);
		Label("Active", item, "ACTIVE", new Vector2(0, -40)).gameObject.SetActive(false);
		return item.gameObject;
	}

	static GameObject MakeRow(string name, bool facebook)
	{
		RectTransform row = UI(name, null, new Vector2(600, 60));
		if (facebook)
		{
			// Facebook rows also get a hidden ID label and a profile picture placed to the left of
			// the rank.
			Label("ID", row).gameObject.SetActive(false);
			Picture("ProfilePicture", row, new Vector2(50, 50), new Vector2(-260, 0));
		}
		Label("Rank", row, "", new Vector2(-200, 0));
		Label("Name", row, "", new Vector2(0, 0));
		Label("Score", row, "", new Vector2(200, 0));
		// The background is added last and ignores raycasts, so it does not take clicks meant for
		// the row.
		Picture("Background", row, new Vector2(600, 60)).raycastTarget = false;
		return row.gameObject;
	}
}
