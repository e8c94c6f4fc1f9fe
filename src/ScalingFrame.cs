using Lanretor.UI;

/// <summary>
/// A popup frame whose back press closes it at once (also at time scale 0), so the frame below is
/// current when DidPressBack returns.
/// </summary>
public class ScalingFrame : Frame
{
    public override void DidPressBack()
    {
        base.DidPressBack();
        RowanMcpaddles.RMFrameManager.Instance.Hide(this);
    }
}
