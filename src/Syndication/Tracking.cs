/*
 * A serializable progress record for an asynchronous request, written with XML root "tracking" in
 * the namespace given by the attribute. Each property is a plain field-backed get/set with no
 * range checks. The XmlElement attributes map the properties to element names, and each property
 * also carries SME schema metadata of its own type under the same name. XmlSerializer needs a
 * public parameterless constructor, and the implicit default constructor supplies it.
 */
using System;
using System.Xml.Serialization;

using Sage.Common.Metadata;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Default implementation of a tracking object used in AsyncResult.
    /// </summary>
    [XmlRoot( "tracking", Namespace = "http://schemas.vendor.example/sdata/2008/1" )]
    public class Tracking : ITracking
    {
        #region Phase

        /// <summary>
        /// Text naming the current stage. It stays null until set, and XmlSerializer leaves null
        /// strings out of the output.
        /// </summary>
        private string _Phase;

        /// <summary>
        /// Gets or sets the phase of the AsyncResult.
        /// </summary>
        [SMEStringProperty( Name = "phase", Namespace = "http://schemas.vendor.example/sdata/2008/1" )]
        [XmlElement( "phase" )]
        public string Phase
        {
            get { return _Phase; }
            set { _Phase = value; }
        }

        #endregion

        #region PhaseDetail

        /// <summary>
        /// Free-form text that goes with the phase. It is null until set.
        /// </summary>
        private string _PhaseDetail;

        /// <summary>
        /// Gets or sets the phase detail of the AsyncResult.
        /// </summary>
        [XmlElement( "phaseDetail" )]
        [SMEStringProperty( Name = "phaseDetail", Namespace = "http://schemas.vendor.example/sdata/2008/1" )]
        public string PhaseDetail
        {
            get { return _PhaseDetail; }
            set { _PhaseDetail = value; }
        }

        #endregion

        #region Progress

        /// <summary>
        /// A decimal with no enforced range, so callers decide its scale. It is 0 until set.
        /// </summary>
        private decimal _Progress;

        /// <summary>
        /// Gets or sets the progress of the AsyncResult.
        /// </summary>
        [XmlElement( "progress" )]
        [SMEDecimalProperty( Name = "progress", Namespace = "http://schemas.vendor.example/sdata/2008/1" )]
        public decimal Progress
        {
            get { return _Progress; }
            set { _Progress = value; }
        }
        #endregion

        #region ElapsedTime

        /// <summary>
        /// Elapsed time in seconds. Decimal allows fractional seconds, and it is 0 until set.
        /// </summary>
        private decimal _ElapsedSeconds;
        /// <summary>
        /// Gets or sets the elapsed time of the AsyncResult.
        /// </summary>
        [SMEDecimalProperty( Name = "elapsedSeconds", Namespace = "http://schemas.vendor.example/sdata/2008/1" )]
        [XmlElement( "elapsedSeconds" )]
        public decimal ElapsedSeconds
        {
            get { return _ElapsedSeconds; }
            set { _ElapsedSeconds = value; }
        }
        #endregion

        #region RemainingTime

        /// <summary>
        /// Estimated time left in seconds, with the same decimal form as elapsed time. It is 0
        /// until set.
        /// </summary>
        private decimal _RemainingSeconds;
        /// <summary>
        /// Gets or sets the remaining time of the AsyncResult.
        /// </summary>
        [XmlElement( "remainingSeconds" )]
        [SMEDecimalProperty( Name = "remainingSeconds", Namespace = "http://schemas.vendor.example/sdata/2008/1" )]
        public decimal RemainingSeconds
        {
            get { return _RemainingSeconds; }
            set { _RemainingSeconds = value; }
        }
        #endregion

        #region PollingMillis

        /// <summary>
        /// Polling interval in whole milliseconds. It is 0 until set, and nothing here prevents a
        /// negative value.
        /// </summary>
        private int _PollingMillis;
        /// <summary>
        /// Gets or sets polling milliseconds of the AsyncResult.
        /// </summary>
        [SMEIntegerProperty( Name = "pollingMillis", Namespace = "http://schemas.vendor.example/sdata/2008/1" )]
        [XmlElement( "pollingMillis" )]
        public int PollingMillis
        {
            get { return _PollingMillis; }
            set { _PollingMillis = value; }
        }
        #endregion
    }
}
