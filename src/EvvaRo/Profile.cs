/*
 * One child profile of an account: name, age, avatar picture and whether it is the active one.
 * The serialized fields are lower case so that Newtonsoft.Json and JsonUtility read the same keys.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace EvvaRo
{
    // ReSharper disable InconsistentNaming
    [Serializable]
    public class Profile
    {
        public enum Picture
        {
            Cat,
            Hippo,
            Rabbit,
            Pig,
            Bird,
            Hamster,
            Monkey,
            Dog,
            Fun
        }

        [SerializeField, JsonProperty("id")] private string id;
        [SerializeField, JsonProperty("userId")] private string userId;
        [SerializeField, JsonProperty("name")] private string name;
        [SerializeField, JsonProperty("age")] private int age;
        [SerializeField, JsonProperty("picture")] private Picture picture;
        [SerializeField, JsonProperty("active")] private bool active;
        [SerializeField, JsonProperty("delete")] private bool delete;

        [JsonIgnore] public string Id { get => id; set => id = value; }
        [JsonIgnore] public string UserId { get => userId; set => userId = value; }
        [JsonIgnore] public string Name { get => name; set => name = value; }
        [JsonIgnore] public int Age { get => age; set => age = value; }
        [JsonIgnore] public Picture PictureEnum { get => picture; set => picture = value; }
        [JsonIgnore] public bool Active { get => active; set => active = value; }
        [JsonIgnore] public bool Delete { get => delete; set => delete = value; }
        [JsonIgnore] public Sprite ProfileSprite { get; set; }
    }
    // ReSharper restore InconsistentNaming
}
