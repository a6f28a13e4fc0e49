/*
 * Records one alarm entry: a numeric account, the alarm text and when it happened.
 */
using System;

namespace Servicios_Torrorix.Model
{
    public class RegistroAlarmaRest
    {
        public long Id { get; set; }

        public long Cuenta { get; set; }

        public string Alarma { get; set; }

        /// <summary>
        /// Left unset, Fecha holds DateTime.MinValue.
        /// </summary>
        public DateTime Fecha { get; set; }

        public RegistroAlarmaRest()
        {

        }
    }
}
