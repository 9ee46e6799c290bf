/*
 * Data-only ScriptableObject holding an icon, a title, a loadedLayout flag and sections of
 * heading, text, link text and URL.
 */
using System;
using UnityEngine;

// Readme asset

namespace SplatProject
{
    public class Readme : ScriptableObject
    {
        public Texture2D icon;
        public string title;
        public Section[] sections;
        public bool loadedLayout;

        [Serializable]
        public class Section
        {
            public string heading, text, linkText, url;
        }
        
    }

}
