/*
 * Lists where a file comes from; URL is zero and each later value is one higher.
 */
using UnityEngine;

public enum TFILE_TYPE
{
    URL,
    RESOURCE,
    STREAMINGASSET,
    LOCALFILE,
    ANOTHER
}
