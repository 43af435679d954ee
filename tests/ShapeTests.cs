/*
 * Tests the element managers outside the frame loop. Each manager is built from the prefabs of a
 * GameP round that the player loads, with Random seeded first so that the shapes it picks repeat
 * from run to run. Calls go through dynamic, so the same test runs against each manager type given
 * in InlineData. The last two tests cover the digit textures cut by Tools.numberTexture and the
 * explosion of an instantiated shape, which needs frames to pass through Game.more.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// the shape rules of the element managers, the digits and a shape's explosion
public class ShapeTests {
	// the prefabs of a loaded round, as the player hands them to its controller
	static GameObject[][] prefabs () {
		// Loading GameP without further commands builds the round's scene, whose controller holds
		// the prefab arrays.
		Game.run("", "GameP");
		GamePController round = (GamePController)UnityEngine.Object.FindObjectOfType(typeof(GamePController));
		return new GameObject[][] {round.cons0, round.cons3, round.cons4, round.cons5, round.cons6, round.cons7, round.cons8};
	}

	static dynamic manager (Type type) {
		// Seeding before the scene load makes both the load and the manager's later random picks
		// repeat.
		UnityEngine.Random.seed = 4;
		return Activator.CreateInstance(type, new object[] {prefabs()});
	}

	// a shape of that type coming in from an edge
	static GameObject shape (dynamic m, string type) {
		// The replaced shape is read back from the last index of allElements.
		m.replaceElementAtIndexWithType(m.addCpuElement(), type);
		return m.elementAtIndex(m.allElements().Count - 1);
	}

	[Theory]
	[InlineData(typeof(GamePElementManager))]
	[InlineData(typeof(GameEElementManager))]
	[InlineData(typeof(MainMenuElementManager))]
	public void shapesCompareByTheirCorners (Type type) {
		dynamic m = manager(type);
		m.addUserWithType("coner 5");
		// The user is "coner 5": 0 gives Circle, 6 MoreOne, 4 LessOne, 7 More, 3 Less and 5 Same.
		Assert.Equal(Comparasion.Circle, m.compareConerWithUser(shape(m, "coner 0")));
		Assert.Equal(Comparasion.MoreOne, m.compareConerWithUser(shape(m, "coner 6")));
		Assert.Equal(Comparasion.LessOne, m.compareConerWithUser(shape(m, "coner 4")));
		Assert.Equal(Comparasion.More, m.compareConerWithUser(shape(m, "coner 7")));
		Assert.Equal(Comparasion.Less, m.compareConerWithUser(shape(m, "coner 3")));
		Assert.Equal(Comparasion.Same, m.compareConerWithUser(shape(m, "coner 5")));
	}

	[Fact]
	public void colorShapesCompareByTheirColour () {
		GameCElementManager m = manager(typeof(GameCElementManager));
		Color user = m.colorOfElementAtIndex(m.addUserWithType("coner 3"));
		int same = 0;
		// Over 30 seeded shapes, ColorSame must match exact colour equality with the user, and
		// both outcomes must occur at least once.
		for (int i = 0; i < 30; i++) {
			GameObject cpu = m.elementAtIndex(m.addCpuElement());
			bool isSame = m.colorOfElement(cpu) == user;
			same += isSame ? 1 : 0;
			Assert.Equal(isSame ? Comparasion.ColorSame : Comparasion.ColorDiff, m.compareConerWithUser(cpu));
		}
		Assert.InRange(same, 1, 29);
	}

	[Theory]
	[InlineData(typeof(GamePElementManager))]
	[InlineData(typeof(GameCElementManager))]
	[InlineData(typeof(GameEElementManager))]
	public void theLastCornerLitTurnsTheShapeIntoTheNextAndRaisesTheLevel (Type type) {
		dynamic m = manager(type);
		m.addUserWithType("coner 3");
		Func<bool> pentagonsCome = () => {
			for (int i = 0; i < 60; i++) {
				if (m.typeOfElementAtIndex(m.addCpuElement()) == "coner 5") {
					return true;
				}
			}
			return false;
		};
		// With a "coner 3" user, no "coner 5" turns up in 60 draws.
		Assert.False(pentagonsCome());
		// Only the third light of a "coner 4" reports true; replacing the user then resets the
		// lights to 0, and even after returning to "coner 3", "coner 5" shapes now appear.
		Assert.False(m.userLightAdd("coner 4"));
		Assert.False(m.userLightAdd("coner 4"));
		Assert.True(m.userLightAdd("coner 4"));
		Assert.True(m.replaceElementAtIndexWithType(m.indexOfUser(), "coner 4"));
		Assert.Equal("coner 4", m.typeOfUser());
		Assert.Equal(0, m.userLightNum());
		m.replaceElementAtIndexWithType(m.indexOfUser(), "coner 3");
		Assert.True(pentagonsCome());
	}

	[Theory]
	[InlineData(typeof(GamePElementManager))]
	[InlineData(typeof(GameCElementManager))]
	[InlineData(typeof(GameEElementManager))]
	[InlineData(typeof(MainMenuElementManager))]
	public void enlargeAndReduceStayWithinTheirBounds (Type type) {
		dynamic m = manager(type);
		GameObject user = m.elementAtIndex(m.addUserWithType("coner 3"));
		// Sixty enlargements stop at 15 on x and z; twenty reductions from there land on 10,
		// checked to 3 decimals.
		for (int i = 0; i < 60; i++) {
			m.enlargeElement(user);
		}
		Assert.Equal(15f, user.transform.localScale.x, 3);
		Assert.Equal(15f, user.transform.localScale.z, 3);
		for (int i = 0; i < 20; i++) {
			m.reduceElement(user);
		}
		Assert.Equal(10f, user.transform.localScale.x, 3);
	}

	[Theory]
	[InlineData(typeof(GamePElementManager))]
	[InlineData(typeof(GameCElementManager))]
	[InlineData(typeof(GameEElementManager))]
	[InlineData(typeof(MainMenuElementManager))]
	public void shapesArePushedInwardFromTheSideTheyCameFrom (Type type) {
		dynamic m = manager(type);
		// Indexed by the side a shape came from: 0 is −x, 1 is +x, 2 is +z and 3 is −z. A negative
		// dot product of the speed with that vector means the shape is moving inward.
		Vector2[] outward = {new Vector2(-1, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1)};
		bool[] seen = new bool[4];
		for (int i = 0; i < 30; i++) {
			GameObject cpu = m.elementAtIndex(m.addCpuElement());
			int from = m.directionFromOfElement(cpu);
			seen[from] = true;
			m.cpuMovement(cpu, outward[from]);
			Vector2 speed = m.speedOfElement(cpu);
			Assert.True(speed.x * outward[from].x + speed.y * outward[from].y < 0);
		}
		Assert.DoesNotContain(false, seen);
	}

	[Fact]
	public void numberTextureCutsThePieceOfACharacterAndReusesIt () {
		// Resources.Load returns the cached sheet, so writing its pixels (red channel = column)
		// and clearing Tools' cache makes numberTexture cut from these values.
		Texture2D sheet = (Texture2D)Resources.Load("Textures/Text/number_red");
		Color[] columns = new Color[sheet.width * sheet.height];
		for (int i = 0; i < columns.Length; i++) {
			columns[i] = new Color(i % sheet.width, 0, 0, 1);
		}
		sheet.SetPixels(columns);
		typeof(Tools).GetField("numbers", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

		Texture2D five = Tools.numberTexture('5', Tools.textColor.red);
		// The piece for '5' starts at column 132; pixel (29, 65) reads 161 = 132 + 29, so columns
		// are copied unshifted and the piece is at least 30 by 66.
		Assert.Equal(132f, five.GetPixels(0, 0, 1, 1)[0].r);
		Assert.Equal(161f, five.GetPixels(29, 65, 1, 1)[0].r);
		Assert.Equal(300f, Tools.numberTexture('-', Tools.textColor.red).GetPixels(0, 0, 1, 1)[0].r);
		// A repeated request returns the cached texture; the blue version is a different texture.
		Assert.Same(five, Tools.numberTexture('5', Tools.textColor.red));
		Assert.NotSame(five, Tools.numberTexture('5', Tools.textColor.blue));
	}

	[Fact]
	public void anExplodedShapeLosesItsColliderAndIsDestroyedAfterwards () {
		GameObject[][] shapes = prefabs();
		// Two copies of the same prefab: the one exploded with animation hides its collider and
		// parts and emits at 7000, while the quiet one emits 0.
		GameObject burst = (GameObject)UnityEngine.Object.Instantiate(shapes[2][0], Vector3.zero, new Quaternion());
		GameObject quiet = (GameObject)UnityEngine.Object.Instantiate(shapes[2][0], Vector3.zero, new Quaternion());
		burst.SendMessage("explodeNDestroyWithAnimation", true);
		quiet.SendMessage("explodeNDestroyWithAnimation", false);
		Assert.False(burst.collider.enabled);
		foreach (Transform part in burst.transform) {
			Assert.False(part.renderer.enabled);
		}
		Assert.Equal(7000f, burst.particleEmitter.maxEmission);
		Assert.Equal(0f, quiet.particleEmitter.maxEmission);

		// After 1 second both still exist and the burst has stopped emitting; after 3 seconds both
		// have been destroyed.
		Game.more("wait 1");
		Assert.True(burst && quiet);
		Assert.False(burst.particleEmitter.emit);
		Game.more("wait 2");
		Assert.False(burst || quiet);
	}
}
