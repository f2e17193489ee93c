/*
 * One node of a dialogue tree: two-slot question and answer texts, a video id, the speaking
 * character, availability rules by player class, gender flags and required events, the events it
 * rewards, and its child nodes. The list fields are readonly and created in the constructor, and
 * their properties have no setters, so callers change their contents but never replace them or see
 * null. DeactivateId and UsedParent start at -1.
 */
using System.Collections.Generic;
using TeltaLor;

namespace GalvinorDialogue
{
    public class DialogueNode
    {
        private int id;
        public string[] Question;
        public string[] Answer;
        private string videoId;
        private DialogueNodeType type;
        private string characterName;
        private readonly List<PlayerClassType> dispoPlayerClasses;
        private bool onlyMasc;
        private bool onlyFem;
        private readonly List<int> requiredEvents;
        private readonly List<int> rewardedEvents;
        private  int deactivateId = -1;
        /// <summary>
        /// Children are plain references, so one node can sit under several parents; nothing here
        /// stops a node from becoming its own descendant.
        /// </summary>
        private readonly List<DialogueNode> children;
        private int usedParent = -1;
        private bool allowRewind;

        public DialogueNode()
        {
            dispoPlayerClasses = new List<PlayerClassType>();
            requiredEvents = new List<int>();
            rewardedEvents = new List<int>();
            children = new List<DialogueNode>();
            // Both arrays get two null slots; nothing here fills them.
            Question = new string[2];
            Answer = new string[2];
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string VideoId
        {
            get { return videoId; }
            set { videoId = value; }
        }

        public DialogueNodeType Type
        {
            get { return type; }
            set { type = value; }
        }

        public string CharacterName
        {
            get { return characterName; }
            set { characterName = value; }
        }

        public List<PlayerClassType> DispoPlayerClasses
        {
            get { return dispoPlayerClasses; }
        }

        public bool OnlyMasc
        {
            get { return onlyMasc; }
            set { onlyMasc = value; }
        }

        public bool OnlyFem
        {
            get { return onlyFem; }
            set { onlyFem = value; }
        }

        public List<int> RequiredEvents
        {
            get { return requiredEvents; }
        }

        public List<int> RewardedEvents
        {
            get { return rewardedEvents; }
        }

        public int DeactivateId
        {
            get { return deactivateId; }
            set { deactivateId = value; }
        }

        public List<DialogueNode> Children
        {
            get { return children; }
        }

        public int UsedParent
        {
            get { return usedParent; }
            set { usedParent = value; }
        }

        public bool AllowRewind
        {
            get { return allowRewind; }
            set { allowRewind = value; }
        }
    }

}
