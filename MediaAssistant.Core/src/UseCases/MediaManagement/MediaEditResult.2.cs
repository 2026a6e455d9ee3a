/*
 * Holds the get-only result of a media edit: mecha parameters, ICC profile data and an optional
 * target profile type, each stored exactly as passed.
 */
using MediaAssistant.Core.Entities;
using System.Collections.Generic;

namespace MediaAssistant.Core.UseCases.MediaManagement
{
    public class MediaEditResult
    {
        public MechaParamInfoBase MechaParam { get; }
        public IEnumerable<IccProfileInfo> ProfileInfo { get; }
        public ProfileTypes? TargetProfile { get; }

        /// <summary>
        /// targetProfile defaults to null, and no argument is checked.
        /// </summary>
        public MediaEditResult(MechaParamInfoBase mechaParam, IEnumerable<IccProfileInfo> profileInfo, ProfileTypes? targetProfile = null)
        {
            this.MechaParam = mechaParam;
            this.ProfileInfo = profileInfo;
            this.TargetProfile = targetProfile;
        }
    }
}
