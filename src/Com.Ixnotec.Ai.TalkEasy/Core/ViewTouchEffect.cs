/*
 * An empty RoutingEffect subclass with only a parameterless constructor, attachable to views as a
 * touch effect.
 */
namespace Com.Ixnotec.Ai.TalkEasy.Core;

public class ViewTouchEffect:RoutingEffect
{
    public ViewTouchEffect()
    {
    }
}
