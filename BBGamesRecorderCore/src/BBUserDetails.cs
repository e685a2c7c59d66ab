/*
 * Carries one account record as plain settable properties with no logic of its own; whatever fills
 * it sets the identity, licence, watermark, release and forced-update fields independently.
 */
using System;
using System.Collections.Generic;

namespace BBGamesRecorderCore
{
  /// <summary>
  /// The signed-in account as the web service returns it.
  /// </summary>
  public class BBUserDetails
  {
    public string UserId { get; set; }
    public string UserName { get; set; }
    public string Email { get; set; }
    public bool FakeEmail { get; set; }
    public bool Guest { get; set; }
    public string PictureUrl { get; set; }
    public BBLicenceStates LicenceState { get; set; }
    public BBLicenceType LicenceType { get; set; }
    /// <summary>
    /// Not nullable, so an unset value is DateTime.MinValue.
    /// </summary>
    public DateTime LicencePastdue { get; set; }
    public bool LicenceRecurringEnabled { get; set; }
    public string LicenceLastOrderPaymentLink { get; set; }
    public bool BeforeV3User { get; set; }
    public bool OrderJustPlaced { get; set; }
    public bool AddWatermark { get; set; }
    public bool AddWatermarkEdit { get; set; }
    public string ReleaseVersion { get; set; }
    public string ReleaseVersionUrl { get; set; }
    public string ForceupdateVersion { get; set; }
    public string ForceupdateVersionUrl { get; set; }
    /// <summary>
    /// Null until assigned; nothing here creates the list.
    /// </summary>
    public List<string> StreamingProviders { get; set; }
  }
}
