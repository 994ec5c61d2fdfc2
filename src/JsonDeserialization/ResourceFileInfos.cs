/*
 * Serializable holder for a versioned list of asset bundle file entries parsed from JSON.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace JsonDeserialization
{
    ///アセットバンドルのファイル情報
    [Serializable]
    public class ResourceFileInfos
    {
        public int version;

        public List<ResourceFileInfo> files;
    }
}
