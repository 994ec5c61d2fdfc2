/*
 * Serializable notice settings, one int field each for information, exchange offers and completed
 * exchanges.
 */
using System;

namespace JsonDeserialization {
    [Serializable]
    public class Setting { 
        public int is_active_notice_info;
        public int is_active_notice_exchange_offer;
        public int is_active_notice_exchanged;
    }
}
