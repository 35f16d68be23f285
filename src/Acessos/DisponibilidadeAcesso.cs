using System;
using System.Diagnostics;
using System.Net.Sockets;

namespace FinanceiroLibrary.Acessos
{
    /// <summary>
    /// Verifica se o endereço de um acesso responde: abre uma conexão TCP com ele ("servidor:porta" ou uma URL,
    /// cuja porta padrão é a do protocolo).
    /// </summary>
    public static class DisponibilidadeAcesso
    {
        /// <summary>
        /// In milliseconds.
        /// </summary>
        private const int TempoLimite = 5000;

        /// <summary>
        /// Retorna verdadeiro quando o endereço aceita a conexão, com o tempo de resposta em milissegundos.
        /// </summary>
        public static bool VerificarDisponibilidade(string endereco, out double tempoResposta)
        {
            tempoResposta = 0;

            Uri uri;
            if (string.IsNullOrEmpty(endereco)) return false;
            if (!Uri.TryCreate(endereco.Contains("://") ? endereco : "tcp://" + endereco, UriKind.Absolute, out uri) || uri.Port <= 0)
                return false;

            Stopwatch relogio = Stopwatch.StartNew();
            using (TcpClient cliente = new TcpClient())
            {
                try
                {
                    // Wait returns false when no connection is made within TempoLimite. Connection
                    // failures surface as an exception from Wait and are caught below.
                    if (!cliente.ConnectAsync(uri.Host, uri.Port).Wait(TempoLimite)) return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // The elapsed time also covers closing the client.
            tempoResposta = relogio.Elapsed.TotalMilliseconds;
            return true;
        }
    }
}
