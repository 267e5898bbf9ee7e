using UnityEngine;
using Xunit;

public class SmokeTests
{
	[Fact]
	public void InterativeScenePlaysACameraLine()
	{
		Assert.True(TestScene.PlayToEnd("camera: position(name=cam1, x=0, y=1.5, z=5, ry=180)\ncamera: switch(name=cam1)\n", 5) >= 0);
		TestScene.Run(0.1f);
		Transform cam = TestScene.Find("cam1");
		Assert.NotNull(cam);
		Assert.Equal(5f, cam.GetComponentInChildren<Camera>().transform.position.z, 3);
	}
}
