/*
 * Carries the outcome of a media edit: mechanism parameters, color and black ink density values,
 * ICC profile entries and an optional target profile type. All values are fixed at construction,
 * the target profile defaults to null when omitted, and none of them are checked.
 */
using System.Collections.Generic;
using MediaAssistant.Core.Entities;

namespace MediaAssistant.Core.UseCases.MediaManagement
{
    public class MediaEditResult
    {
        public MechaParamInfoBase MechaParam { get;}
        public uint inkDensityColor { get; }
        public uint inkDensityBlack { get; }
        public IEnumerable<IccProfileInfo> ProfileInfo { get; }

        public ProfileTypes? TargetProfile { get; }

        public MediaEditResult(
            MechaParamInfoBase mechaParam, 
            uint inkDensityColor,
            uint inkDensityBlack,
            IEnumerable<IccProfileInfo> profileInfo,
            ProfileTypes? targetProfile = null)
        {
            MechaParam = mechaParam;
            this.inkDensityColor = inkDensityColor;
            this.inkDensityBlack = inkDensityBlack;
            ProfileInfo = profileInfo;
            TargetProfile = targetProfile;
        }
    }
}
