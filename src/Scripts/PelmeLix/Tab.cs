/*
 * Holds one UI tab: its key, its content transform, the sliders, toggles, toggle groups and toasts
 * placed on it, and the tip and toast key names built from the tab index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace PelmeLix
{
    public class Tab
    {
        public string key;
        private Transform tr_button;
        public Transform transform;
        public List<Sliders> sliderList;
        public List<Toggles> toggleList;
        public List<ToggleGroups> toggleGroupList;
        public List<int> tipList;
        public List<Toast> toasts;
        public string tipKey;
        public string toastKey;

        /// <summary>
        /// Variant with a button. It labels the button's first child with the key and renames the
        /// tab transform to it. Index 2 yields the keys tab2tip and tab2toast.
        /// </summary>
        public Tab(Transform _tr_button, string _key, Transform _tr_Tab, int _index)
        {
            key = _key;
            tr_button = _tr_button;
            sliderList = new List<Sliders>();
            toggleList = new List<Toggles>();
            toggleGroupList = new List<ToggleGroups>();
            tipList = new List<int>();
            toasts = new List<Toast>();

            tr_button.GetChild(0).GetComponent<LocalizedText>().key = key;
            this.transform = _tr_Tab;
            transform.name = key;
            tipKey = "tab" + _index + "tip";
            toastKey = "tab" + _index + "toast";
        }

        /// <summary>
        /// Variant without a button. It leaves tr_button unset and tipList null.
        /// </summary>
        public Tab(string _key, Transform _tr_Tab, int _index)
        {
            key = _key;
            transform = _tr_Tab;
            sliderList = new List<Sliders>();
            toggleList = new List<Toggles>();
            toggleGroupList = new List<ToggleGroups>();
            toasts = new List<Toast>();

            transform.name = key;
            tipKey = "tab" + _index + "tip";
            toastKey = "tab" + _index + "toast";
        }
    }
}
