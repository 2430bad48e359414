/*
 * Runs database setup once for every API subclass: the first constructor stores the connection
 * string for the main database and runs migrations, and ResetInitialization makes the next
 * construction repeat it.
 */
using Faturacao.DAL;
using Faturacao.DAL.Migrations;
using InovarMais.Core;
using InovarMais.Core.Shared;
using SisoDb;
using System;

namespace Faturacao.API
{
    public class API
    {
        private static Object gate = new Object();
        static bool initialized = false;

        public static void ResetInitialization()
        {
            initialized = false;
        }

        protected API(string identCnn)
        {
            if (initialized)
                return;

            lock (gate)
            {
                if (initialized)
                    return;

                // Iniciar o BD
                SQL.SetConnectionString(BdItem.Principal, identCnn);

                // Verificar se existe bd e fazer alterações
                UpdateBase.RunMigrations();


                // Set only after migrations return, so if they throw, the next constructor tries
                // again.
                initialized = true;
            }
        }
    }
}
