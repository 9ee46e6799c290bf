/*
 * Requests a rewarded video and checks that the call reaches the Java side without paying, and
 * that the reward callback runs only when the success message is sent to the object named
 * AndroidObj.
 */
using UnityEngine;
using Xunit;

public class AndroidToolTests : Play
{
    [Fact]
    public void RewardedVideoPaysOnlyOnTheActivitysSuccessMessage()
    {
        int paid = 0;
        AndroidTool.single.CallAdEvent(AndroidToolEnum.AllVideo, () => paid++);
        Engine.Run(0.5f);

        Assert.Contains("GameVideo1(1)", AndroidJavaObject.calls);
        Assert.Equal(0, paid);

        GameObject.Find("AndroidObj").SendMessage("AdSuccessCallBack", "1");
        Assert.Equal(1, paid);
    }
}
