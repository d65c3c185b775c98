/*
 * Takes four command-line arguments (host:port, service, user, password), opens a KNmPrtpu channel
 * with Set_Appserver, logs in, then runs the provider calls and the remaining operations in
 * sequence, printing each result. The order matters: Set_Appserver comes first, and
 * ServidorKNmPrtpu faults every other call until ProgramLogin succeeds. One owner variable and one
 * parametros variable are reused across the ref calls. The using block disposes KNmPrtpu, closing
 * the channel before the final line is printed.
 */
using System;
using System.Text;
using KNmPrtpuBD;

namespace Ejemplo
{
    /// <summary>
    /// Plays the COM client's part: creates KNmPrtpu, connects, logs in and calls each member once.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Any other count prints the usage line and exits with code 2; Environment.Exit ends
            // the process, so no channel is opened.
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Uso: Ejemplo.exe servidor:puerto servicio usuario clave");
                Environment.Exit(2);
            }
            using (KNmPrtpu kn = new KNmPrtpu())
            {
                kn.Set_Appserver(args[0], args[1]);
                object salida;
                string error;
                int res = kn.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
                Console.WriteLine("ProgramLogin: {0} {1} {2}", res, Texto(salida), error);

                int errores;
                object owner = null;
                // Prints True when the result is DBNull. ServidorKNmPrtpu returns null here, and
                // the tests expect that null to arrive as DBNull.Value.
                Console.WriteLine("AS_ApplyUpdates: {0}", kn.AS_ApplyUpdates("clientes", "Ana;Bogotá", 0, out errores, ref owner) is DBNull);
                object parametros = DBNull.Value;
                int recs;
                // Count -1 asks for every record. Against ServidorKNmPrtpu that is the one row
                // AS_ApplyUpdates stored above in this session, so recs is 1.
                object paquete = kn.AS_GetRecords("clientes", -1, out recs, 0, null, ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: {0} registro(s): {1}", recs, Encoding.UTF8.GetString((byte[])paquete));
                Console.WriteLine("AS_GetProviderNames: {0}", kn.AS_GetProviderNames());
                // ServidorKNmPrtpu keeps the command together with this 7, so AS_GetParams below
                // prints the command text followed by |7.
                parametros = 7;
                kn.AS_Execute("clientes", "DELETE FROM clientes WHERE id = :id", ref parametros, ref owner);
                Console.WriteLine("AS_GetParams: {0}", kn.AS_GetParams("clientes", ref owner));
                Console.WriteLine("AS_DataRequest: {0}", kn.AS_DataRequest("clientes", new object[] { "a", 1 }));
                paquete = kn.AS_RowRequest("clientes", "Ana;Bogotá", 0, ref owner);
                Console.WriteLine("AS_RowRequest: {0}", Encoding.UTF8.GetString((byte[])paquete));

                res = kn.Generic(new object[] { "consulta", 3 }, out salida);
                Console.WriteLine("Generic: {0} {1}", res, Texto(salida));
                Console.WriteLine("BuscarFechaServidor: {0}", kn.BuscarFechaServidor());
                kn.ActualizarSalidas("NM001");
                Console.WriteLine("ActualizarSalidas: NM001");
                kn.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p=1", "A", "ana", out salida);
                Console.WriteLine("BuscarPathProgramaArreglo: {0}", Texto(salida));
                Console.WriteLine("GenerarRMT: {0}", kn.GenerarRMT(new object[] { "2026", "12" }));
                kn.AsignaEmpresa(new object[] { "EMP01" });
                Console.WriteLine("AsignaEmpresa: EMP01");
                res = kn.EjecutarSQL(new object[] { "SELECT * FROM empleados" }, out salida, out error);
                Console.WriteLine("EjecutarSQL: {0} {1} {2}", res, Texto(salida), error);
            }
            Console.WriteLine("Dispose: canal cerrado");
        }

        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            // Arrays print as bracketed, comma-separated lists: {"a", 3} gives [a, 3]. Anything
            // else goes through Convert.ToString, which gives an empty string for null.
            return arreglo == null ? Convert.ToString(valor) : "[" + String.Join(", ", arreglo) + "]";
        }
    }
}
