namespace TelreTo
{
    /// <summary>
    /// One calendar record as the server sends it: a phase of an appointment, or a block when
    /// Block is "A". Every field is kept as the server's text.
    /// </summary>
    public class ApptRecord
    {
        public string ApptStartTime { get; set; }
        public string ApptEndTime { get; set; }
        public string Phase { get; set; }
        public string Block { get; set; }
        public string Caption { get; set; }
        public string Date { get; set; }
        public string ApptDetailId { get; set; }
        public string Init { get; set; }
        public string Delay { get; set; }
        public string Comp { get; set; }
        public string Memberid { get; set; }
        public string EmpGid { get; set; }
        public string LocGid { get; set; }
        public string MemberName { get; set; }
        public string MemberGid { get; set; }
        public string ServiceGid { get; set; }
        public string EmpName { get; set; }
        public string HomePhone { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public string ResourceCatId1 { get; set; }
        public string ResourceCatName1 { get; set; }
        public string ResourceCatId2 { get; set; }
        public string ResourceCatName2 { get; set; }
        public string ApptTypeId { get; set; }
        public string ApptTypeName { get; set; }
        public string ApptType { get; set; }
        public string OriginalId { get; set; }
    }
}
