/*
 * Groups the world-space objects of one tab: buttons, temperature bubbles, floating windows and
 * message boxes. They are kept under a key that also becomes the transform's name, and every list
 * starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PelmeLix
{
    public class WorldSpaceTab
    {
        public string key;
        public Transform transform;
        public List<WorldSpaceButton> worldSpaceButtonList;
        public List<TemperatureBubble> temperatureBubbleList;
        public List<FloatingWindow> floatingWindowList;
        public List<MessageBox> messageBoxList;

        public WorldSpaceTab(string _key, Transform _tr_Tab)
        {
            key = _key;
            this.transform = _tr_Tab;
            worldSpaceButtonList = new List<WorldSpaceButton>();
            temperatureBubbleList = new List<TemperatureBubble>();
            floatingWindowList = new List<FloatingWindow>();
            messageBoxList = new List<MessageBox>();

            transform.name = key;
        }
    }
}
