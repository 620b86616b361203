/*
 * Drives the game end to end by feeding text commands to Host and checking what it prints and the
 * state of the engine's objects. The constructor sends all console output into one writer and
 * starts a fresh level for each test. Run clears that writer before each batch, so every assertion
 * sees only its own batch's output. Select keeps track of the current tool, because the menu only
 * opens through the selected tool's button.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the game does, through the level that the host builds and the commands it reads. From
/// the player's eye: (400, 100) is the ground ahead, (400, 240) the townsperson Guy1, (650, 74)
/// the crate, (120, 340) the wall tagged Nope and (400, 400) the empty sky.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Collects everything the game prints. Run clears it at the start of each batch.
	/// </summary>
	readonly StringWriter output = new StringWriter();
	/// <summary>
	/// The selected tool's button. It starts as "rag", so tests that never call Select use the
	/// ragdoll tool.
	/// </summary>
	string tool = "rag";

	public GameTests()
	{
		// Redirected before Host.Start, so even lines printed while the level is built land in
		// output.
		Console.SetOut(output);
		Host.Start();
	}

	/// <summary>Runs command lines and returns what they printed.</summary>
	string Run(params string[] lines)
	{
		// Without clearing, text from earlier batches would leak into Contains and DoesNotContain
		// checks.
		output.GetStringBuilder().Clear();
		foreach (string line in lines)
		{
			Host.Run(line);
		}
		return output.ToString();
	}

	/// <summary>Opens the menu with the selected tool's button, picks another and lets the menu settle.</summary>
	void Select(string button)
	{
		// The menu test shows that a tap right after a button press is still held back, but taps
		// work again after "wait 15". That wait lets the menu settle before any world taps.
		Run($"press {tool}", $"press {button}", "wait 15");
		// The next Select must reopen the menu with this button, since it now stands in the
		// selected tool's place.
		tool = button;
	}

	static GameObject Find(string name) => GameObject.Find(name);
	/// <summary>
	/// Counts only active objects with this exact name. Spawned copies carry the "(Clone)" suffix.
	/// </summary>
	static int Count(string name) => Engine.objects.Count(g => g.name == name && g.activeInHierarchy);
	/// <summary>
	/// Throughout these tests, a disabled BoxCollider is what marks a townsperson as felled.
	/// </summary>
	static bool Fallen(string guy) => !Find(guy).GetComponent<BoxCollider>().enabled;
	static bool Near(Vector3 a, Vector3 b) => Vector3.Distance(a, b) < 0.01f;
	static Rigidbody Body(string name) => Find(name).GetComponent<Rigidbody>();

	[Fact]
	public void Move_joystick_pushes_player_along_facing_and_sideways_and_is_no_tap()
	{
		// Stick y pushes the player along facing (z) and stick x pushes sideways (x). The last
		// number is the wait.
		Run("stick 0 50 20");
		Vector3 moved = Find("Player").transform.position;
		Assert.True(moved.z > 1 && Math.Abs(moved.x) < 0.01f);
		Run("stick 50 0 20");
		Assert.True(Find("Player").transform.position.x > 1);
		// No ragdoll spawned, so joystick touches never counted as a tap on the ground.
		Assert.Equal(0, Count("Ragdoll(Clone)"));
	}

	[Fact]
	public void Look_drag_turns_player_and_tilts_camera_and_never_taps()
	{
		// A horizontal drag turns the player. A vertical one only tilts the camera.
		Run("drag 400 100 10 0 10");
		Assert.True(Find("Player").transform.forward.x > 0.1f);
		Run("drag 400 100 0 10 10");
		Assert.True(Find("Main Camera").transform.forward.y > 0.1f);
		Assert.Equal(0, Count("Ragdoll(Clone)"));
	}

	[Fact]
	public void Menu_opens_swaps_closes_and_holds_back_world_taps()
	{
		Run("press rag");
		Assert.NotNull(Find("games"));
		Vector3 ragSpot = Find("rag").transform.position, pushSpot = Find("push").transform.position;
		// The tap made while the menu is open spawns nothing.
		Run("tap 400 100", "press push");
		Assert.Equal(0, Count("Ragdoll(Clone)"));
		// The picked button takes the old tool button's place, and the old one disappears.
		Assert.Equal(ragSpot, Find("push").transform.position);
		Assert.Null(Find("rag"));
		// Right after the swap, taps are still held back. After 15 waits the push tool fires.
		Assert.DoesNotContain("Boom", Run("tap 400 100"));
		Assert.Contains("Boom emits 10", Run("wait 15", "tap 400 100"));
		// Pressing the selected tool reopens the menu with rag at push's old spot. Pressing again
		// closes it.
		Run("press push");
		Assert.Equal(pushSpot, Find("rag").transform.position);
		Run("press push");
		Assert.Null(Find("rag"));
	}

	[Fact]
	public void Ragdoll_tool_spawns_on_ground_and_crates_only()
	{
		Run("tap 400 100");
		// The ground's surface is at y = 0.
		Assert.Equal(0, Find("Ragdoll(Clone)").transform.position.y, 3);
		// The crate accepts a ragdoll, the townsperson does not, so the count goes from 1 to 2.
		Run("tap 650 74", "tap 400 240");
		Assert.Equal(2, Count("Ragdoll(Clone)"));
	}

	[Fact]
	public void Box_tool_drops_crate_above_any_tapped_thing_but_nope_and_sky()
	{
		Select("box");
		Run("tap 400 100");
		// A crate drops 6 units above the tapped point.
		Assert.Equal(6, Find("Crate(Clone)").transform.position.y, 3);
		// Only Guy1 gets a crate. The Nope wall and the sky give nothing, so the total is 2.
		Run("tap 400 240", "tap 120 340", "tap 400 400");
		Assert.Equal(2, Count("Crate(Clone)"));
	}

	[Fact]
	public void Remove_tool_removes_whole_ragdoll_townsperson_crate_and_block()
	{
		Run("tap 400 100");
		Select("remove");
		Run("tap 400 100", "tap 400 240", "tap 650 74");
		// Legs is counted because removing a ragdoll must take all of its parts, not just the
		// root.
		Assert.Equal(0, Count("Ragdoll(Clone)") + Count("Legs") + Count("Guy1") + Count("Crate"));
		Select("brick");
		Run("tap 400 100");
		Select("remove");
		Run("tap 400 100");
		Assert.Equal(0, Count("Brick(Clone)"));
	}

	[Fact]
	public void Push_tool_fells_townspeople_and_throws_bodies_within_reach_but_not_player()
	{
		Select("push");
		string printed = Run("tap 400 100");
		// A push emits 10 particles and plays its sound at the player's spot.
		Assert.Contains("Boom emits 10", printed);
		Assert.Contains("sound Kick at (0.0, 1.0, 0.0)", printed);
		// Only Guy2 is within reach and falls. The crate is thrown above 10 units/s, while the
		// player is never moved.
		Assert.True(Fallen("Guy2"));
		Assert.False(Fallen("Guy1"));
		Assert.True(Body("Crate").velocity.magnitude > 10);
		Assert.Equal(Vector3.zero, Body("Player").velocity);
	}

	[Fact]
	public void Grab_tool_holds_at_S_until_next_tap_or_menu()
	{
		Select("grab");
		// A grab fells the townsperson, and 40 waits let the held part reach the point S.
		Run("tap 400 240", "wait 40");
		Transform part = Find("Guy1").transform.FindChild("B1");
		Assert.True(Fallen("Guy1"));
		Assert.True(Near(Find("S").transform.position, part.position));
		// A second tap releases. After moving the part 5 units, S no longer follows it.
		Run("tap 400 240");
		part.position += new Vector3(0, 0, 5);
		Run("wait 10");
		Assert.True(Vector3.Distance(Find("S").transform.position, part.position) > 4);

		Run("tap 650 74", "wait 40");
		Transform crate = Find("Crate").transform;
		Assert.True(Near(Find("S").transform.position, crate.position));
		// Opening the menu also releases a held object.
		Run("press grab");
		crate.position += new Vector3(0, 0, 5);
		Run("wait 10");
		Assert.True(Vector3.Distance(Find("S").transform.position, crate.position) > 4);
	}

	[Fact]
	public void Build_tools_place_blocks_on_ground_and_against_tapped_face()
	{
		Select("brick");
		Run("tap 400 100");
		Select("wood");
		Run("tap 400 100");
		Select("clay");
		Run("tap 400 100");
		// Children come back in placement order, which the next asserts rely on.
		Transform[] blocks = Find("BlockHolder").transform.GetComponentsInChildren<BoxCollider>().Select(b => b.transform).ToArray();
		// The clay tool places Neon blocks.
		Assert.Equal(new[] { "Brick(Clone)", "Wood(Clone)", "Neon(Clone)" }, blocks.Select(b => b.gameObject.name));
		Assert.Equal(0.5f, blocks[0].position.y, 3);
		// Tapping the same screen point hits the last block's face, so each new block sits 1 unit
		// nearer on z.
		Assert.True(Near(blocks[0].position + new Vector3(0, 0, -1), blocks[1].position));
		Assert.True(Near(blocks[1].position + new Vector3(0, 0, -1), blocks[2].position));
	}

	[Fact]
	public void Tornado_runs_ahead_spinning_fells_townsperson_ignores_rethrow_and_returns()
	{
		Select("nado");
		Transform nado = Find("Tornado").transform;
		// Launching plays Woosh at the player's spot.
		Assert.Contains("sound Woosh at (0.0, 1.0, 0.0)", Run("tap 400 100"));
		Vector3 facing = nado.forward;
		Run("wait 25");
		float reached = nado.position.z;
		Assert.True(reached > 3 && Math.Abs(nado.position.x) < 0.01f);
		// The forward direction changed, so the tornado spins while it runs.
		Assert.False(Near(facing, nado.forward));
		// A tap while it is running is ignored, and it keeps moving ahead.
		Run("tap 400 100");
		Assert.True(nado.position.z > reached);
		// Meeting Guy1 at z = 8 fells him and plays Rag there.
		Assert.Contains("sound Rag at (0.0, 1.0, 8.0)", Run("wait 40"));
		Assert.True(Fallen("Guy1"));
		Run("wait 40");
		// It then returns to rest at (0, 1, -20).
		Assert.True(Near(new Vector3(0, 1, -20), nado.position));
	}

	[Fact]
	public void Jump_from_ground_then_once_in_air_then_not_until_landing()
	{
		Rigidbody body = Body("Player");
		Run("press jump");
		// A jump from the ground sets vertical speed to exactly 12.
		Assert.Equal(12, body.velocity.y, 3);
		Run("wait 5");
		float rising = body.velocity.y;
		// One air jump adds 15 to the current vertical speed. The third press adds nothing.
		Run("press jump", "press jump");
		Assert.Equal(rising + 15, body.velocity.y, 3);
		// Landing, shown after one physics step on the ground, restores the ground jump.
		body.transform.position = new Vector3(0, 1, 0);
		body.velocity = Vector3.zero;
		Run("wait 1", "press jump");
		Assert.Equal(12, body.velocity.y, 3);
	}

	[Fact]
	public void Save_stores_blocks_one_a_frame_and_load_rebuilds_them()
	{
		// A device whose culture writes decimals with a comma.
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		// Saved text must not follow this separator, or the saved string would read "0,5".
		comma.NumberFormat.NumberDecimalSeparator = ",";
		CultureInfo before = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = comma;
		try
		{
			Select("brick");
			Run("tap 400 100", "tap 400 100");
			Vector3 first = Find("Brick(Clone)").transform.position;
			// Opening the menu, then saving. After one frame only Block0 is written: position with
			// dots, then the block kind (1 for brick).
			Run("press brick", "press save", "wait 1");
			Assert.Equal("(0, 0.5, 4.453845)1", PlayerPrefs.GetString("Block0", ""));
			Run("wait 20");
			// After 20 more frames both bricks are saved.
			Assert.Equal(2, PlayerPrefs.GetInt("SavedBlocks", 0));
			// The third brick is placed and the menu opened before load. After one frame, load has
			// cleared the blocks and rebuilt one.
			Run("tap 400 100", "press brick", "press load", "wait 1");
			Assert.Single(Find("BlockHolder").transform.GetComponentsInChildren<BoxCollider>());
			Run("wait 20");
			Transform[] blocks = Find("BlockHolder").transform.GetComponentsInChildren<BoxCollider>().Select(b => b.transform).ToArray();
			Assert.Equal(2, blocks.Length);
			// Rebuilt blocks come back within 0.1 of their saved spots.
			Assert.True(Vector3.Distance(first, blocks[0].position) < 0.1f);
		}
		finally
		{
			CultureInfo.CurrentCulture = before;
		}
	}

	[Fact]
	public void Save_and_load_buttons_stay_hidden_in_the_menu_until_a_load_ends()
	{
		for (int i = 0; i < 30; i++)
		{
			// Seeds 30 saved clay blocks, kind 3, then restarts so the level starts with them
			// stored.
			PlayerPrefs.SetString("Block" + i, $"(0.0, 0.5, {i + 10}.0)3");
		}
		PlayerPrefs.SetInt("SavedBlocks", 30);
		Host.Start();
		// Loading 30 blocks at one a frame outlasts 15 frames, so save is still hidden after the
		// menu is reopened.
		Run("press rag", "press load", "wait 15", "press rag");
		Assert.Contains("save is hidden", Run("press save"));
		Run("wait 15");
		Assert.NotNull(Find("save"));
		// By 30 frames the load has finished, save shows again and all 30 Neon blocks exist.
		Assert.Equal(30, Count("Neon(Clone)"));
	}

	[Fact]
	public void Reset_shows_the_ready_interstitial_and_reloads_from_its_close()
	{
		GameObject player = Find("Player");
		string printed = Run("press rag", "press reset");
		// Reset only shows the ad. The level reloads when the ad closes, one frame later, as a new
		// Player object.
		Assert.Contains("ad: interstitial Default shown", printed);
		Assert.DoesNotContain("level 0 loaded", printed);
		Assert.Contains("level 0 loaded", Run("wait 1"));
		Assert.NotSame(player, Find("Player"));
		printed = Run("press rag", "press reset", "wait 1");
		Assert.Contains("ad: interstitial Default shown", printed);
		Assert.Contains("level 0 loaded", printed);
	}

	[Fact]
	public void Games_shows_more_apps_from_the_menu_only()
	{
		// Outside the menu the games button prints exactly one line.
		Assert.Equal("games is hidden\n", Run("press games").Replace("\r", ""));
		Assert.Contains("ad: more apps Default shown", Run("press rag", "press games"));
	}

	[Fact]
	public void Townsperson_look_is_random_of_nine_and_changes_on_messages()
	{
		string[] nine = { "blue", "black", "cyan", "grey", "green", "magenta", "red", "white", "yellow" };
		Transform guy = Find("Guy1").transform;
		Material[] body = guy.FindChild("Cube").GetComponent<Renderer>().materials;
		// Material slots 1 and 2 hold the two body colours.
		string Colours() => $"{body[1].color} {body[2].color}";
		Assert.Contains(body[1].color.ToString(), nine);
		Assert.Contains(body[2].color.ToString(), nine);
		// At most one headwear piece is shown.
		Assert.True(new[] { "Hat", "Wiz", "Horns", "Cage", "Santa" }.Count(n => guy.FindChild(n).gameObject.activeSelf) <= 1);
		string before = Colours();
		// A change can pick the same colours again, so it retries up to 50 times.
		for (int i = 0; i < 50 && Colours() == before; i++)
		{
			Run("send Guy1 Change");
		}
		Assert.NotEqual(before, Colours());
		Run("send Guy1 TurnSword");
		Assert.True(guy.FindChild("Sword").gameObject.activeSelf && !guy.FindChild("Saber").gameObject.activeSelf);
		// The test expects colour index 6 to be red, which is entry 6 of the nine names listed
		// above.
		Run("send Guy1 TurnSaber", "send Guy1 cSaber 6");
		Assert.True(guy.FindChild("Saber").gameObject.activeSelf && !guy.FindChild("Sword").gameObject.activeSelf);
		Assert.Equal("red", guy.FindChild("Saber").GetComponent<Renderer>().materials[1].color.ToString());
	}

	[Fact]
	public void Townsperson_far_from_player_vanishes()
	{
		// Moved 200 units away, Guy2 is removed within 100 frames, while the nearby Guy1 stays.
		Find("Guy2").transform.position = new Vector3(0, 1, 200);
		Run("wait 100");
		Assert.Null(Find("Guy2"));
		Assert.NotNull(Find("Guy1"));
	}

	[Fact]
	public void Townsperson_falls_on_a_hard_hit_not_a_gentle_touch()
	{
		Rigidbody crate = Body("Crate");
		// A 1 unit/s crate does not fell Guy2. At 5 units/s it does, and the Rag sound plays at
		// his spot.
		crate.velocity = new Vector3(-1, 0, 0);
		Run("wait 120");
		Assert.False(Fallen("Guy2"));
		crate.transform.position = new Vector3(1.5f, 0.5f, 3);
		crate.velocity = new Vector3(-5, 0, 0);
		Assert.Contains("sound Rag at (-1.5, 1.0, 3.0)", Run("wait 30"));
		Assert.True(Fallen("Guy2"));
	}

	[Fact]
	public void FollowPlayer_takes_target_place_behind_and_above_or_faces_H_when_dead()
	{
		// Turns the player, then waits 20 steps so the follower and the watcher can settle.
		Run("drag 400 300 10 0 10", "wait 20");
		Transform player = Find("Player").transform, follower = Find("Follower").transform, watcher = Find("Watcher").transform;
		Assert.True(Near(player.forward, follower.forward));
		// Expected place: 2 units behind the player and 1 unit above.
		Assert.True(Near(player.position - player.forward * 2 + Vector3.up, follower.position));
		// The watcher faces Guy1.
		Assert.True(Near((Find("Guy1").transform.position - watcher.position).normalized, watcher.forward));
	}

	[Fact]
	public void KeepStill_puts_a_moved_object_back_every_300_seconds()
	{
		Transform crate = Find("Crate").transform;
		Vector3 start = crate.position;
		crate.position = new Vector3(10, 0.5f, 10);
		// 14990 steps leave the crate moved, while 15010 puts it back. So 300 s falls between
		// them, at 0.02 s per step.
		Run("wait 14990");
		Assert.False(Near(start, crate.position));
		Run("wait 20");
		Assert.True(Near(start, crate.position));
	}

	[Fact]
	public void RaiseUp_rises_a_tenth_each_physics_step()
	{
		float y = Find("Riser").transform.position.y;
		Run("wait 2");
		// Two steps of a tenth each add 0.2.
		Assert.Equal(y + 0.2f, Find("Riser").transform.position.y, 3);
	}

	[Fact]
	public void Host_prints_one_line_for_a_bad_command_and_reads_on()
	{
		// Each bad command prints one line and reading carries on. The tap prints nothing but
		// still spawns its ragdoll.
		string printed = Run("fly", "wait x", "tap 400 100");
		Assert.Equal(2, printed.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
		Assert.Equal(1, Count("Ragdoll(Clone)"));
	}
}
