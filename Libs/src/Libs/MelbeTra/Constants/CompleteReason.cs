/*
 * Reasons a request finished, where NONE means it is still pending; the values after it are
 * numbered 1 to 8.
 */
namespace Libs.MelbeTra.Messages
{
    public enum CompleteReason
    {
        NONE = 0, 
        RECEIVED_REPLY,
        BOARD_DOWN_WHILE_WAITING_FOR_DRIVER_QUEUE,
        BOARD_DOWN_AFTER_SENT_TO_BUS,
        REQUEST_TX_ERROR,
        BUS_OFF,
        ACK_TIMEOUT,
        CANCEL_REQUEST_AFTER_SENT_TO_BUS,
        CANCEL_REQUEST_WHILE_WAITING_FOR_DRIVER_QUEUE,
        DUMMY = 255,
    }
}
