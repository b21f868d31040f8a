namespace VRMeeting.NewLobby
{
    /// <summary>
    /// The buttons of the lobby's landing page.
    /// </summary>
    public enum NewLobbyLandingBtnType
    {
        RoomLoginBtn,
        CancelRoomLoadingBtn,
        StartMeetingBtn,
        CreateMeetingBtn,
        CancelBookingMeetingBtn,
        BookMeetingBtn
    }
}
