/*
 * Serializable data shapes matching the story JSON: a collection that holds a list of stories.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class StoryData
{
    public string storyTitle;
    public List<string> sentences;
    public string finalRevealText;
}

[Serializable]
public class StoryCollection
{
    public List<StoryData> stories;
}
