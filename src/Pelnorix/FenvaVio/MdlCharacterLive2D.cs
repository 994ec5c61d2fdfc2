/*
 * Models a character as named faces and motions. MdlCharacter_base keeps the type, the reflect
 * flag, jname and a face map keyed by string, and MdlCharacterLive2D adds a motion map. Release
 * runs from the derived class down: motions are released first, then the base releases faces, and
 * both maps end up null. Faces and motions hold only a label or a group/index pair, so their
 * Release does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelnorix.FenvaVio
{
    //////////////////////////////////////////////

    public sealed class MdlCharFace
    {
        public MdlCharFace( string i_Label )
        {
            label = i_Label;
        }

        //////////////////////////////////////////

        public string label { get; private set; }

        //////////////////////////////////////////

        public void Release()
        {
            return;
        }
    }

    //////////////////////////////////////////////

    public sealed class MdlCharMotion
    {
        /// <summary>
        /// Stores a group name and an index; both are fixed after construction.
        /// </summary>
        public MdlCharMotion( string i_Group, uint i_Index )
        {
            group = i_Group;
            index = i_Index;
        }

        //////////////////////////////////////////

        public string group { get; private set; }
        public uint   index { get; private set; }

        //////////////////////////////////////////

        public void Release()
        {
            return;
        }
    }

    //////////////////////////////////////////////

    public sealed class MdlCharacterLive2D : MdlCharacter_base
    {
        public MdlCharacterLive2D( bool i_bReflect, string i_JName ) : base( TYPE.LIVE2D, i_bReflect, i_JName )
        {
            motionMap = new Dictionary<string, MdlCharMotion>();
        }

        //////////////////////////////////////////

        public Dictionary<string, MdlCharMotion> motionMap { get; private set; }

        //////////////////////////////////////////

        public override void Release()
        {
            // Each motion is released before its map is dropped; the base call below then handles
            // the faces, and neither map is usable afterwards.
            Utility.stfReleaseMap<string, MdlCharMotion>(
                motionMap, (i_Value)=>{
                    i_Value.Release();
                }
            );
            motionMap = null;

            // ベースクラスリリース
            base.Release();
        }
    }

    //////////////////////////////////////////////

    public class MdlCharacter_base
    {
        public MdlCharacter_base( TYPE i_Type, bool i_bReflect, string i_JName )
        {
            type    = i_Type;
            reflect = i_bReflect;
            jname   = i_JName;

            // Only the face map is created here; the derived class creates its motion map in its
            // own constructor.
            faceMap = new Dictionary<string, MdlCharFace>();
        }

        //////////////////////////////////////////

        public enum TYPE
        {
            /// <summary>
            /// Only one model type exists, and MdlCharacterLive2D passes it to this constructor.
            /// </summary>
            LIVE2D,
        }

        //////////////////////////////////////////

        public TYPE             type       { get; private set; }
        public bool             reflect    { get; private set; }

        public string                   jname      { get; private set; }

        public Dictionary<string, MdlCharFace> faceMap    { get; private set; }

        //////////////////////////////////////////

        public virtual void Release()
        {
            // Releases each face, then drops the map; a derived Release calls this after releasing
            // its own maps, as MdlCharacterLive2D does.
            Utility.stfReleaseMap<string, MdlCharFace>(
                faceMap, (i_Value)=>{
                    i_Value.Release();
                }
            );
            faceMap = null;

        }
    }
}
