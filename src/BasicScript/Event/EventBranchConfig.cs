namespace BasicScript.Event
{
    /// <summary>
    /// Settings of EventBranch: the test on one item and the id lists activated when it passes or fails.
    /// </summary>
    public class EventBranchConfig : MapEventConfig
    {
        /// <summary>
        /// What the branch tests: the item's current animation, or whether the item exists.
        /// </summary>
        public enum BranchType
        {
            ITEM_ANIM,
            ITEM_EXIST,
        }

        public BranchType type;
        public int itemIndex;
        public string animName = string.Empty;
        public string branch_1 = string.Empty;
        public string branch_2 = string.Empty;
    }
}
