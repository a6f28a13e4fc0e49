/*
 * Holds account data as settable properties: id, account name, user, profile, company number,
 * server and port.
 */
using System;

namespace Servicios_Torrorix.Model
{
    public class CuentaRest
    {
        public long Id { get; set; }

        public String Cuenta { get; set; }

        public String Usuario { get; set; }

        public long Perfil { get; set; }

        /// <summary>
        /// Typed int, the same type as EmpresaRest.Id.
        /// </summary>
        public int Empresa { get; set; }

        public string Server { get; set; }

        /// <summary>
        /// Puerto is text, so nothing here checks that it is a number or within a port range.
        /// </summary>
        public string Puerto { get; set; }

        public CuentaRest()
        {

        }
    }
}
