/*
 * Defines five data carriers, each holding a scene GameObject plus any settings for it. Every
 * field is readonly and set once by the constructor, so a carrier cannot be re-pointed after
 * creation. No argument is validated, so nulls pass straight through.
 */
using UnityEngine;
using System.Collections.Generic;
using GarveRex.Models;

namespace GarveRex.Events
{
    public class AddInteractButton
    {
        public readonly string uniqueID;
        public readonly bool enableMultiPlayer;
        public readonly BoxCollider boxCollider;
        public readonly GameObject theGameobject;
        public readonly GameObject normalButton;
        public readonly GameObject hoverButton;
        public readonly GameObject pressedButton;
        /// <summary>
        /// Readonly fixes only the reference: this is the caller's own list, not a copy, so later
        /// changes the caller makes to it show up here.
        /// </summary>
        public readonly List<InteractReaction> listReaction;
        public readonly List<TimeLineEventModel> listTimeLineEvent;

        public AddInteractButton(string id, bool multiPlayer, BoxCollider collider, GameObject go, GameObject normal, GameObject hover, GameObject pressed, List<InteractReaction> reactionList, List<TimeLineEventModel> listTimeLineEvent)
        {
            this.uniqueID = id;
            this.enableMultiPlayer = multiPlayer;
            this.boxCollider = collider;
            this.theGameobject = go;
            this.normalButton = normal;
            this.hoverButton = hover;
            this.pressedButton = pressed;
            this.listReaction = reactionList;
            // The parameter shares the field's name, so "this." is required; without it the
            // parameter would be assigned to itself and the field would stay null.
            this.listTimeLineEvent = listTimeLineEvent;
        }
    }

    public class AddPolygonStreamModel
    {
        public readonly GameObject theGameobject;

        public AddPolygonStreamModel(GameObject go)
        {
            this.theGameobject = go;
        }
    }
    
    public class AddMiniMapFloor
    {
        public readonly GameObject theGameobject;

        public AddMiniMapFloor (GameObject go)
        {
            this.theGameobject = go;
        }
    }
    
    /// <summary>
    /// Unlike the other single-object carriers, this one also holds a string id alongside the
    /// object.
    /// </summary>
    public class AddAssistantNpcSetting
    {
        public readonly GameObject theGameobject;
        public readonly string npcId;

        public AddAssistantNpcSetting (GameObject go, string npcId)
        {
            this.theGameobject = go;
            this.npcId = npcId;
        }
    }
    
    public class AddGaussianSplatModel
    {
        public readonly GameObject theGameobject;

        public AddGaussianSplatModel (GameObject go)
        {
            this.theGameobject = go;
        }
    }
}
