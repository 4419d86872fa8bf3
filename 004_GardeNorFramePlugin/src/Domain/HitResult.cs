/*
 * An immutable result that pairs "hits" with "runs parallel". IsParallelAndOverlapping is true
 * only when both are set. The default value has both false.
 */
namespace GardeNor.Frame.Plugin.Domain
{
    public struct HitResult
    {
        private readonly bool doesHit;
        private readonly bool runsParallel;

        public HitResult(bool doesHit, bool runsParallel)
        {
            this.doesHit = doesHit;
            this.runsParallel = runsParallel;
        }

        public bool DoesHit { get { return doesHit; } }
        public bool RunsParallel { get { return runsParallel; } }
        public bool IsParallelAndOverlapping { get { return this.DoesHit && this.RunsParallel; } }
    }
}
