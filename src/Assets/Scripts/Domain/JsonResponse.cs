/*
 * Response data carrying an offer whose end time is measured against the current UTC clock.
 */
using System;

namespace Assets.Scripts.Domain
{
    public class JsonResponse
    {
        public JsonOffer offer;
    }

    public class JsonOffer
    {
        public int number;
        public DateTime ends;

        public TimeSpan EndsIn()
        {
            return ends - DateTime.UtcNow;
        }
    }
}
