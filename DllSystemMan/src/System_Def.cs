/*
 * Declares two delegate signatures: one that passes talk media frames along with their context,
 * and one that supplies media IDs.
 */
using System;

using CommonLib;
using CommonLib.Control;

using XmlLib;

namespace DllSystemMan
{
	/// <summary>
	/// Carries the frame bytes in btFrame, tagged with its codec, request type and media control
	/// value.
	/// </summary>
	public delegate void Del_TalkMediaData( Guid camChannelUuid,
                                           Guid componentUuid, 
											CODEC_TYPE nCodec,
											byte[] btFrame, 
											REQ_TYPE reqType,
											MEDIA_CONTROL mediaControl,
                                            TalkInfo talkInfo);

    public delegate UInt32 DeleGetNextMediaID();
}
