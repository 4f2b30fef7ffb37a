/*
 * Abstract base whose concrete subclasses each implement Create to build an ICondition.
 */
namespace Carbon.Audio.Unity.StimulusResponse
{
    using Core;
    using Attributes;

    public abstract class ConditionAttributesBase : ObjectBase, IFactory<ICondition>
    {
        public abstract ICondition Create();
    }
}
