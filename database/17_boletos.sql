-- Boletos (Boleto), the files of remittances and returns (BoletoArquivo), the occurrences of each boleto
-- (BoletoOcorrencia), the links between entries and boletos (LancamentoBoleto), the links between entries and their
-- NFS-e, and the views that their lists read. The NFS-e themselves are the Fiscal module's (stubs/database/17_nfse.sql).

CREATE TABLE Financeiro_Boletos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ContaBancariaId CHAR(36) NOT NULL,
    ClienteId CHAR(36) NOT NULL,
    NumeroDocumento VARCHAR(10) NOT NULL DEFAULT '',
    NossoNumero BIGINT NOT NULL,
    Moeda VARCHAR(10) NOT NULL DEFAULT '',
    ValorDocumento DECIMAL(18,2) NOT NULL DEFAULT 0,
    Especie VARCHAR(10) NOT NULL DEFAULT '',
    DocumentoData DATETIME NULL,
    Emitido TINYINT(1) NOT NULL DEFAULT 0,
    EmitidoDataHora DATETIME NULL,
    LimiteDescontoData DATETIME NULL,
    VencimentoData DATETIME NULL,
    DiasBaixaDevolucao INT NOT NULL DEFAULT 0,
    DiasProtesto INT NOT NULL DEFAULT 0,
    PercentualDesconto DECIMAL(18,4) NOT NULL DEFAULT 0,
    PercentualMultaAtraso DECIMAL(18,4) NOT NULL DEFAULT 0,
    PercentualJurosDiaAtraso DECIMAL(18,4) NOT NULL DEFAULT 0,
    InstrucaoCobranca1 VARCHAR(255) NOT NULL DEFAULT '',
    InstrucaoCobranca2 VARCHAR(255) NOT NULL DEFAULT '',
    InstrucaoCobranca3 VARCHAR(255) NOT NULL DEFAULT '',
    InstrucoesCaixa VARCHAR(255) NOT NULL DEFAULT '',
    MensagemReciboSacado VARCHAR(255) NOT NULL DEFAULT '',
    Pago TINYINT(1) NOT NULL DEFAULT 0,
    PagoData DATETIME NULL,
    ValorPago DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorJurosPago DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorMultaPago DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorTaxaCobranca DECIMAL(18,2) NOT NULL DEFAULT 0,
    BaixaGerada TINYINT(1) NOT NULL DEFAULT 0,
    BaixaGeradaDataHora DATETIME NULL,
    Baixado TINYINT(1) NOT NULL DEFAULT 0,
    BaixadoDataHora DATETIME NULL,
    BaixadoMotivo VARCHAR(255) NOT NULL DEFAULT '',
    SituacaoCodigo INT NOT NULL DEFAULT 0,
    SituacaoDescricao VARCHAR(255) NOT NULL DEFAULT '',
    SituacaoData DATETIME NULL,
    Impresso TINYINT(1) NOT NULL DEFAULT 0,
    ImpressoDataHora DATETIME NULL,
    RemessaPendente TINYINT(1) NOT NULL DEFAULT 0,
    RemessaGerada TINYINT(1) NOT NULL DEFAULT 0,
    RemessaGeradaDataHora DATETIME NULL,
    EmailEnviado TINYINT(1) NOT NULL DEFAULT 0,
    EmailEnviadoDataHora DATETIME NULL,
    Registrado TINYINT(1) NOT NULL DEFAULT 0,
    ValorAbatimento DECIMAL(18,2) NOT NULL DEFAULT 0,
    DiasLimiteDesconto INT NOT NULL DEFAULT 0,
    DiasNaoReceber INT NOT NULL DEFAULT 0,
    ValorDesconto DECIMAL(18,4) NOT NULL DEFAULT 0,
    ValorDescontoConcedido DECIMAL(18,2) NOT NULL DEFAULT 0,
    Aceite TINYINT(1) NOT NULL DEFAULT 0,
    UltimaAlteracaoDataHora DATETIME NULL,
    UltimaAlteracaoUsuario VARCHAR(50) NOT NULL DEFAULT '',
    EntradaDataHora DATETIME NULL,
    EntradaUsuario VARCHAR(50) NOT NULL DEFAULT '',
    EnviarProtesto TINYINT(1) NOT NULL DEFAULT 0,
    RegistroVersao BINARY(8) NOT NULL,
    CONSTRAINT IX_Financeiro_Boletos_ContaBancariaId_NossoNumero UNIQUE (ContaBancariaId, NossoNumero),
    CONSTRAINT FK_Financeiro_Boletos_Financeiro_Contas FOREIGN KEY (ContaBancariaId) REFERENCES Financeiro_Contas (Id),
    CONSTRAINT FK_Financeiro_Boletos_Principal_Contatos FOREIGN KEY (ClienteId) REFERENCES Principal_Contatos (Id)
);

CREATE TABLE Financeiro_BoletosArquivos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    ContaCapitalId CHAR(36) NOT NULL,
    DataHora DATETIME NULL,
    NomeArquivo VARCHAR(50) NOT NULL,
    Tipo CHAR(1) NOT NULL,
    QtdeBoletosAfetados INT NOT NULL DEFAULT 0,
    Usuario VARCHAR(50) NOT NULL,
    Arquivo LONGTEXT NOT NULL,
    MsgProcessamento TEXT NOT NULL
);

CREATE TABLE Financeiro_BoletosOcorrencias (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    BoletoId CHAR(36) NOT NULL,
    DataHora DATETIME NOT NULL,
    OcorrenciaCodigo VARCHAR(50) NOT NULL,
    OcorrenciaDescricao VARCHAR(255) NOT NULL,
    ArquivoRetornoPasta VARCHAR(255) NOT NULL DEFAULT '',
    ArquivoRetornoNome VARCHAR(255) NOT NULL DEFAULT '',
    Tarifa DECIMAL(18,2) NOT NULL DEFAULT 0,
    ArquivoRemessaNome VARCHAR(255) NOT NULL DEFAULT '',
    Usuario VARCHAR(50) NOT NULL DEFAULT '',
    Motivo VARCHAR(500) NOT NULL DEFAULT '',
    ArquivoId CHAR(36) NULL,
    CONSTRAINT FK_Financeiro_BoletosOcorrencias_Financeiro_Boletos FOREIGN KEY (BoletoId) REFERENCES Financeiro_Boletos (Id)
);

CREATE TABLE Financeiro_LancamentosBoletos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    LancamentoId CHAR(36) NOT NULL,
    BoletoId CHAR(36) NOT NULL,
    CONSTRAINT IX_Financeiro_LancamentosBoletos_LancamentoId_BoletoId UNIQUE (LancamentoId, BoletoId),
    CONSTRAINT FK_Financeiro_LancamentosBoletos_Financeiro_Boletos FOREIGN KEY (BoletoId) REFERENCES Financeiro_Boletos (Id),
    CONSTRAINT FK_Financeiro_LancamentosBoletos_Financeiro_Lancamentos FOREIGN KEY (LancamentoId) REFERENCES Financeiro_Lancamentos (Id)
);

-- The NFS-e issued for an entry (the note and its RPS are the Fiscal module's Fiscal_Nfse).
CREATE TABLE Financeiro_LancamentosNfse (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    LancamentoId CHAR(36) NOT NULL,
    NfseId CHAR(36) NOT NULL,
    CONSTRAINT FK_Financeiro_LancamentosNfse_Financeiro_Lancamentos FOREIGN KEY (LancamentoId) REFERENCES Financeiro_Lancamentos (Id),
    CONSTRAINT FK_Financeiro_LancamentosNfse_Fiscal_Nfse FOREIGN KEY (NfseId) REFERENCES Fiscal_Nfse (Id)
);

-- A boleto with its client's names and its account's name and unit, as Boleto reads it and the boleto search filters it.
CREATE VIEW Financeiro_Boletos_View AS
SELECT b.*, ct.CpfCnpj AS ClienteCpfCnpj, ct.NomeRazaoSocial AS ClienteNomeRazaoSocial,
       ct.NomeFantasia AS ClienteNomeFantasia, c.ContaNome, c.UnidadeOrganizacionalId, u.NomeIdentificacaoRapida
FROM Financeiro_Boletos b
JOIN Principal_Contatos ct ON ct.Id = b.ClienteId
JOIN Financeiro_Contas c ON c.Id = b.ContaBancariaId
JOIN Principal_UnidadesOrganizacionais u ON u.Id = c.UnidadeOrganizacionalId;

CREATE VIEW Financeiro_BoletosArquivos_View AS
SELECT a.Id, a.ContaCapitalId, a.DataHora, a.NomeArquivo, a.Tipo, a.QtdeBoletosAfetados, a.Usuario, a.MsgProcessamento
FROM Financeiro_BoletosArquivos a;

CREATE VIEW Financeiro_BoletosOcorrencias_View AS
SELECT o.* FROM Financeiro_BoletosOcorrencias o;

-- The links of entries and boletos, with the boleto's data and the entry's; PagamentoDuplicado: the boleto was paid
-- twice. The return writes an occurrence with its description for each payment of a boleto, which starts with
-- LIQUIDAÇÃO, so a boleto paid twice has two such occurrences.
CREATE VIEW Financeiro_LancamentosBoletos_View AS
SELECT lb.Id, l.Sequencia AS SequenciaLancamento, lb.LancamentoId, lb.BoletoId, b.Id AS IdBoleto,
       b.ContaBancariaId, b.ClienteId, b.NumeroDocumento, b.NossoNumero, b.Moeda, b.ValorDocumento, b.Especie,
       b.DocumentoData, b.Emitido, b.EmitidoDataHora, b.LimiteDescontoData, b.VencimentoData, b.DiasBaixaDevolucao,
       b.DiasProtesto, b.PercentualDesconto, b.PercentualMultaAtraso, b.PercentualJurosDiaAtraso,
       b.InstrucaoCobranca1, b.InstrucaoCobranca2, b.InstrucaoCobranca3, b.InstrucoesCaixa, b.MensagemReciboSacado,
       b.Pago, b.PagoData, b.ValorPago, b.ValorJurosPago, b.ValorMultaPago, b.ValorTaxaCobranca, b.BaixaGerada,
       b.BaixaGeradaDataHora, b.Baixado, b.BaixadoDataHora, b.BaixadoMotivo, b.SituacaoCodigo, b.SituacaoDescricao,
       b.SituacaoData, b.Impresso, b.ImpressoDataHora, b.RemessaPendente, b.RemessaGerada, b.RemessaGeradaDataHora,
       b.EmailEnviado, b.EmailEnviadoDataHora, b.Registrado, l.Valor AS ValorLiquidoLancamento,
       l.AdicionalCobranca,
       l.ValorBruto AS ValorBrutoLancamento, l.Data AS DataLancamento, l.DocumentoNumero, l.Descricao,
       l.LancamentoTipo, l.Referencia,
       (SELECT COUNT(*) FROM Financeiro_BoletosOcorrencias o
        WHERE o.BoletoId = b.Id AND o.OcorrenciaDescricao LIKE 'LIQUIDAÇÃO%') > 1 AS PagamentoDuplicado
FROM Financeiro_LancamentosBoletos lb
JOIN Financeiro_Boletos b ON b.Id = lb.BoletoId
JOIN Financeiro_Lancamentos l ON l.Id = lb.LancamentoId;

-- The entries, as their lists and searches read them: the names of what they point at, the entry's active boleto (not
-- baixado, linked to it; the last one) and what it was paid, the entry's active NFS-e (not cancelled; the last one),
-- whether a boleto of the entry was paid twice (PagamentoDuplicado) or paid less than its entries' values
-- (PagamentoValorInferior), and the entry's balance (Saldo), its value as the other entry lists read it.
CREATE VIEW Financeiro_Lancamentos_View AS
SELECT l.*, l.LancamentoTipo AS LancamentoTipoAbreviado,
       cc1.ContaNome AS ContaControleNome, cc1.ContaTipo AS ContaControleTipo, cc1.ContaTipo AS ContaControleTipoAbreviado,
       cc1.UnidadeOrganizacionalId, u.GrupoGerencialId, u.NomeRazaoSocial AS UnidadeOrganizacionalNomeRazaoSocial,
       u.NomeIdentificacaoRapida AS UnidadeOrganizacionalNomeIdentificacaoRapida,
       cd.ContaNome AS ContaControleDestinoNome, co.ContaNome AS ContaCapitalOrigemNome, cdst.ContaNome AS ContaCapitalDestinoNome,
       dt.Nome AS DocumentoTipoNome, dt.EmitirBoleto AS FormaPagamentoEmitirBoleto,
       ct.CpfCnpj AS ContatoCpfCnpj, ct.NomeRazaoSocial AS ContatoNomeRazaoSocial, ct.NomeFantasia AS ContatoNomeFantasia,
       ct.Municipio AS ContatoMunicipio, ct.UF AS ContatoUf, c.Numero AS ContratoNumero,
       cc.Nome AS CentroCustoNome, cc.Codigo AS CentroCustoCodigo, cc.Nivel AS CentroCustoNivel,
       pc.Nome AS PlanoContaNome, pc.Codigo AS PlanoContaCodigo, pc.Nivel AS PlanoContaNivel,
       ba.NossoNumero AS BoletoNossoNumeroAtivo, ba.ValorPago AS BoletoValorPago,
       na.NfseNumero AS NumeroNfseAtiva, na.RpsNumero AS NumeroRPSAtivo, na.Competencia AS NfseCompetencia,
       EXISTS (SELECT 1 FROM Financeiro_LancamentosBoletos_View v WHERE v.LancamentoId = l.Id AND v.PagamentoDuplicado)
           AS PagamentoDuplicado,
       EXISTS (SELECT 1 FROM Financeiro_LancamentosBoletos_View v WHERE v.LancamentoId = l.Id AND v.Pago = 1
               AND v.ValorPago < (SELECT SUM(w.ValorLiquidoLancamento) FROM Financeiro_LancamentosBoletos_View w
                                  WHERE w.BoletoId = v.BoletoId)) AS PagamentoValorInferior,
       l.Valor AS Saldo
FROM Financeiro_Lancamentos l
JOIN Financeiro_Contas cc1 ON cc1.Id = l.ContaControleId
JOIN Principal_UnidadesOrganizacionais u ON u.Id = cc1.UnidadeOrganizacionalId
LEFT JOIN Financeiro_Contas cd ON cd.Id = l.ContaControleDestinoId
LEFT JOIN Financeiro_Contas co ON co.Id = l.ContaCapitalOrigemId
LEFT JOIN Financeiro_Contas cdst ON cdst.Id = l.ContaCapitalDestinoId
LEFT JOIN Financeiro_DocumentosTipos dt ON dt.Id = l.DocumentoTipo
LEFT JOIN Principal_Contatos ct ON ct.Id = l.ContatoId
LEFT JOIN Financeiro_Contratos c ON c.Id = l.ContratoId
LEFT JOIN Financeiro_CentrosCustos cc ON cc.Id = l.CentroCustoId
LEFT JOIN Financeiro_PlanoContas pc ON pc.Id = l.PlanoContaId
LEFT JOIN Financeiro_Boletos ba ON ba.Id = (SELECT b.Id FROM Financeiro_LancamentosBoletos lb
    JOIN Financeiro_Boletos b ON b.Id = lb.BoletoId
    WHERE lb.LancamentoId = l.Id AND b.Baixado = 0 AND b.BaixaGerada = 0 ORDER BY b.NossoNumero DESC LIMIT 1)
LEFT JOIN Fiscal_Nfse na ON na.Id = (SELECT n.Id FROM Financeiro_LancamentosNfse ln JOIN Fiscal_Nfse n ON n.Id = ln.NfseId
    WHERE ln.LancamentoId = l.Id AND n.StatusRegistro <> 'C' ORDER BY n.RpsNumero DESC LIMIT 1);

-- The NFS-e of each entry, with the note's and its RPS's data (Fiscal_Nfse) and the entry's.
CREATE VIEW Financeiro_LancamentosNfse_View AS
SELECT ln.Id, l.Sequencia AS SequenciaLancamento, ln.LancamentoId, ln.NfseId, n.UnidadeOrganizacionalId,
       n.RpsLoteId, n.NfseNumero, n.RpsSerie, n.RpsNumero, n.NfseNumeroAbreviado, n.NfseCodigoVerificacao,
       n.NfseDataEmissao, n.NfseSubstituida, n.OrgaoGeradorCodigoMunicipio, n.OrgaoGeradorUf, n.Competencia,
       n.OutrasInformacoes, n.AliquotaPis, n.AliquotaIss, n.AliquotaCofins, n.AliquotaCsll, n.AliquotaIr,
       n.RpsIdTag, n.RpsTipo, n.RpsStatus, n.RpsGeradoDataHora, n.RpsDataEmissao, n.DataVencimento,
       n.CodigoNaturezaOperacao, n.CodigoRegimeEspecialTributacao, n.OptanteSimplesNacional, n.RpsSubstituidoSerie,
       n.IncentivadorCultural, n.RpsSubstituidoNumero, n.RpsSubstituidoTipo, n.ValorServicos, n.ValorDeducoes,
       n.ValorPis, n.ValorCofins, n.ValorInss, n.ValorIr, n.ValorCsll, n.IssRetido, n.ValorIss, n.OutrasRetencoes,
       n.BaseCalculo, n.ValorLiquidoNfse, n.ValorIssRetido, n.DescontoCondicionado, n.DescontoIncondicionado,
       n.CodigoCnae, n.CodigoTributacaoMunicipio, n.CodigoItemListaServico, n.Discriminacao,
       n.ServicoCodigoMunicipio, n.ServicoMunicipio, n.ServicoUf, n.PrestadorCnpj, n.PrestadorInscricaoMunicipal,
       n.TomadorCpfCnpj, n.TomadorInscricaoMunicipal, n.TomadorRazaoSocial, n.TomadorEndereco, n.TomadorNumero,
       n.TomadorComplemento, n.TomadorBairro, n.TomadorMunicipio, n.TomadorUf, n.TomadorCodigoMunicipio,
       n.TomadorCep, n.TomadorEmail, n.TomadorTelefone, n.IntermediarioRazaoSocial, n.IntermediarioCpfCnpj,
       n.IntermediarioInscricaoMunicipal, n.ConstrucaoCivilCodigoObra, n.ConstrucaoCivilArt, n.MensagemRetorno,
       n.StatusRegistro, n.NfseImportada, l.Data, l.DocumentoNumero, l.Descricao, l.ValorBruto, l.Valor,
       l.AdicionalCobranca, l.ContaControleId, c.ContaTipo,
       c.ContaNome, l.LancamentoTipo, l.NumeroPedido, l.ValorDescontos
FROM Financeiro_LancamentosNfse ln
JOIN Fiscal_Nfse n ON n.Id = ln.NfseId
JOIN Financeiro_Lancamentos l ON l.Id = ln.LancamentoId
JOIN Financeiro_Contas c ON c.Id = l.ContaControleId;

DELIMITER //

CREATE PROCEDURE Financeiro_Boletos_Get(IN Id CHAR(36))
BEGIN
    SELECT b.* FROM Financeiro_Boletos_View b WHERE b.Id = Id;
END //

CREATE PROCEDURE Financeiro_Boletos_Add(IN Id CHAR(36),
    IN ContaBancariaId CHAR(36), IN ClienteId CHAR(36), IN NumeroDocumento VARCHAR(10), IN NossoNumero BIGINT,
    IN Moeda VARCHAR(10), IN ValorDocumento DECIMAL(18,2), IN Especie VARCHAR(10), IN DocumentoData DATETIME,
    IN Emitido TINYINT(1), IN EmitidoDataHora DATETIME, IN LimiteDescontoData DATETIME, IN VencimentoData DATETIME,
    IN DiasBaixaDevolucao INT, IN DiasProtesto INT, IN PercentualDesconto DECIMAL(18,4),
    IN PercentualMultaAtraso DECIMAL(18,4), IN PercentualJurosDiaAtraso DECIMAL(18,4),
    IN InstrucaoCobranca1 VARCHAR(255), IN InstrucaoCobranca2 VARCHAR(255), IN InstrucaoCobranca3 VARCHAR(255),
    IN InstrucoesCaixa VARCHAR(255), IN MensagemReciboSacado VARCHAR(255), IN Pago TINYINT(1),
    IN PagoData DATETIME, IN ValorPago DECIMAL(18,2), IN ValorJurosPago DECIMAL(18,2),
    IN ValorMultaPago DECIMAL(18,2), IN ValorTaxaCobranca DECIMAL(18,2), IN BaixaGerada TINYINT(1),
    IN BaixaGeradaDataHora DATETIME, IN Baixado TINYINT(1), IN BaixadoDataHora DATETIME,
    IN BaixadoMotivo VARCHAR(255), IN SituacaoCodigo INT, IN SituacaoDescricao VARCHAR(255),
    IN SituacaoData DATETIME, IN Impresso TINYINT(1), IN ImpressoDataHora DATETIME, IN RemessaPendente TINYINT(1),
    IN RemessaGerada TINYINT(1), IN RemessaGeradaDataHora DATETIME, IN EmailEnviado TINYINT(1),
    IN EmailEnviadoDataHora DATETIME, IN Registrado TINYINT(1), IN ValorAbatimento DECIMAL(18,2),
    IN DiasLimiteDesconto INT, IN DiasNaoReceber INT, IN ValorDesconto DECIMAL(18,4),
    IN ValorDescontoConcedido DECIMAL(18,2), IN Aceite TINYINT(1), IN UltimaAlteracaoDataHora DATETIME,
    IN UltimaAlteracaoUsuario VARCHAR(50), IN EntradaDataHora DATETIME, IN EntradaUsuario VARCHAR(50),
    IN EnviarProtesto TINYINT(1), OUT NewRegistroVersao BINARY(8))
BEGIN
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    INSERT INTO Financeiro_Boletos (Id,
        ContaBancariaId, ClienteId, NumeroDocumento, NossoNumero, Moeda, ValorDocumento, Especie, DocumentoData,
        Emitido, EmitidoDataHora, LimiteDescontoData, VencimentoData, DiasBaixaDevolucao, DiasProtesto,
        PercentualDesconto, PercentualMultaAtraso, PercentualJurosDiaAtraso, InstrucaoCobranca1,
        InstrucaoCobranca2, InstrucaoCobranca3, InstrucoesCaixa, MensagemReciboSacado, Pago, PagoData, ValorPago,
        ValorJurosPago, ValorMultaPago, ValorTaxaCobranca, BaixaGerada, BaixaGeradaDataHora, Baixado,
        BaixadoDataHora, BaixadoMotivo, SituacaoCodigo, SituacaoDescricao, SituacaoData, Impresso,
        ImpressoDataHora, RemessaPendente, RemessaGerada, RemessaGeradaDataHora, EmailEnviado,
        EmailEnviadoDataHora, Registrado, ValorAbatimento, DiasLimiteDesconto, DiasNaoReceber, ValorDesconto,
        ValorDescontoConcedido, Aceite, UltimaAlteracaoDataHora, UltimaAlteracaoUsuario, EntradaDataHora,
        EntradaUsuario, EnviarProtesto, RegistroVersao)
    VALUES (Id,
        ContaBancariaId, ClienteId, NumeroDocumento, NossoNumero, Moeda, ValorDocumento, Especie, DocumentoData,
        Emitido, EmitidoDataHora, LimiteDescontoData, VencimentoData, DiasBaixaDevolucao, DiasProtesto,
        PercentualDesconto, PercentualMultaAtraso, PercentualJurosDiaAtraso, InstrucaoCobranca1,
        InstrucaoCobranca2, InstrucaoCobranca3, InstrucoesCaixa, MensagemReciboSacado, Pago, PagoData, ValorPago,
        ValorJurosPago, ValorMultaPago, ValorTaxaCobranca, BaixaGerada, BaixaGeradaDataHora, Baixado,
        BaixadoDataHora, BaixadoMotivo, SituacaoCodigo, SituacaoDescricao, SituacaoData, Impresso,
        ImpressoDataHora, RemessaPendente, RemessaGerada, RemessaGeradaDataHora, EmailEnviado,
        EmailEnviadoDataHora, Registrado, ValorAbatimento, DiasLimiteDesconto, DiasNaoReceber, ValorDesconto,
        ValorDescontoConcedido, Aceite, UltimaAlteracaoDataHora, UltimaAlteracaoUsuario, EntradaDataHora,
        EntradaUsuario, EnviarProtesto, NewRegistroVersao);
END //

CREATE PROCEDURE Financeiro_Boletos_Update(IN Id CHAR(36),
    IN ContaBancariaId CHAR(36), IN ClienteId CHAR(36), IN NumeroDocumento VARCHAR(10), IN NossoNumero BIGINT,
    IN Moeda VARCHAR(10), IN ValorDocumento DECIMAL(18,2), IN Especie VARCHAR(10), IN DocumentoData DATETIME,
    IN Emitido TINYINT(1), IN EmitidoDataHora DATETIME, IN LimiteDescontoData DATETIME, IN VencimentoData DATETIME,
    IN DiasBaixaDevolucao INT, IN DiasProtesto INT, IN PercentualDesconto DECIMAL(18,4),
    IN PercentualMultaAtraso DECIMAL(18,4), IN PercentualJurosDiaAtraso DECIMAL(18,4),
    IN InstrucaoCobranca1 VARCHAR(255), IN InstrucaoCobranca2 VARCHAR(255), IN InstrucaoCobranca3 VARCHAR(255),
    IN InstrucoesCaixa VARCHAR(255), IN MensagemReciboSacado VARCHAR(255), IN Pago TINYINT(1),
    IN PagoData DATETIME, IN ValorPago DECIMAL(18,2), IN ValorJurosPago DECIMAL(18,2),
    IN ValorMultaPago DECIMAL(18,2), IN ValorTaxaCobranca DECIMAL(18,2), IN BaixaGerada TINYINT(1),
    IN BaixaGeradaDataHora DATETIME, IN Baixado TINYINT(1), IN BaixadoDataHora DATETIME,
    IN BaixadoMotivo VARCHAR(255), IN SituacaoCodigo INT, IN SituacaoDescricao VARCHAR(255),
    IN SituacaoData DATETIME, IN Impresso TINYINT(1), IN ImpressoDataHora DATETIME, IN RemessaPendente TINYINT(1),
    IN RemessaGerada TINYINT(1), IN RemessaGeradaDataHora DATETIME, IN EmailEnviado TINYINT(1),
    IN EmailEnviadoDataHora DATETIME, IN Registrado TINYINT(1), IN ValorAbatimento DECIMAL(18,2),
    IN DiasLimiteDesconto INT, IN DiasNaoReceber INT, IN ValorDesconto DECIMAL(18,4),
    IN ValorDescontoConcedido DECIMAL(18,2), IN Aceite TINYINT(1), IN UltimaAlteracaoDataHora DATETIME,
    IN UltimaAlteracaoUsuario VARCHAR(50), IN EntradaDataHora DATETIME, IN EntradaUsuario VARCHAR(50),
    IN EnviarProtesto TINYINT(1), IN RegistroVersao BINARY(8), OUT NewRegistroVersao BINARY(8))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Financeiro_Boletos b WHERE b.Id = Id AND b.RegistroVersao = RegistroVersao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'O boleto foi alterado ou excluído por outro usuário.';
    END IF;
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    UPDATE Financeiro_Boletos b
    SET
        b.ContaBancariaId = ContaBancariaId, b.ClienteId = ClienteId, b.NumeroDocumento = NumeroDocumento,
        b.NossoNumero = NossoNumero, b.Moeda = Moeda, b.ValorDocumento = ValorDocumento, b.Especie = Especie,
        b.DocumentoData = DocumentoData, b.Emitido = Emitido, b.EmitidoDataHora = EmitidoDataHora,
        b.LimiteDescontoData = LimiteDescontoData, b.VencimentoData = VencimentoData,
        b.DiasBaixaDevolucao = DiasBaixaDevolucao, b.DiasProtesto = DiasProtesto,
        b.PercentualDesconto = PercentualDesconto, b.PercentualMultaAtraso = PercentualMultaAtraso,
        b.PercentualJurosDiaAtraso = PercentualJurosDiaAtraso, b.InstrucaoCobranca1 = InstrucaoCobranca1,
        b.InstrucaoCobranca2 = InstrucaoCobranca2, b.InstrucaoCobranca3 = InstrucaoCobranca3,
        b.InstrucoesCaixa = InstrucoesCaixa, b.MensagemReciboSacado = MensagemReciboSacado, b.Pago = Pago,
        b.PagoData = PagoData, b.ValorPago = ValorPago, b.ValorJurosPago = ValorJurosPago,
        b.ValorMultaPago = ValorMultaPago, b.ValorTaxaCobranca = ValorTaxaCobranca, b.BaixaGerada = BaixaGerada,
        b.BaixaGeradaDataHora = BaixaGeradaDataHora, b.Baixado = Baixado, b.BaixadoDataHora = BaixadoDataHora,
        b.BaixadoMotivo = BaixadoMotivo, b.SituacaoCodigo = SituacaoCodigo,
        b.SituacaoDescricao = SituacaoDescricao, b.SituacaoData = SituacaoData, b.Impresso = Impresso,
        b.ImpressoDataHora = ImpressoDataHora, b.RemessaPendente = RemessaPendente,
        b.RemessaGerada = RemessaGerada, b.RemessaGeradaDataHora = RemessaGeradaDataHora,
        b.EmailEnviado = EmailEnviado, b.EmailEnviadoDataHora = EmailEnviadoDataHora, b.Registrado = Registrado,
        b.ValorAbatimento = ValorAbatimento, b.DiasLimiteDesconto = DiasLimiteDesconto,
        b.DiasNaoReceber = DiasNaoReceber, b.ValorDesconto = ValorDesconto,
        b.ValorDescontoConcedido = ValorDescontoConcedido, b.Aceite = Aceite,
        b.UltimaAlteracaoDataHora = UltimaAlteracaoDataHora, b.UltimaAlteracaoUsuario = UltimaAlteracaoUsuario,
        b.EntradaDataHora = EntradaDataHora, b.EntradaUsuario = EntradaUsuario, b.EnviarProtesto = EnviarProtesto,
        b.RegistroVersao = NewRegistroVersao
    WHERE b.Id = Id;
END //

CREATE PROCEDURE Financeiro_Boletos_Delete(IN Id CHAR(36))
BEGIN
    DELETE b FROM Financeiro_Boletos b WHERE b.Id = Id;
END //

-- The account's highest nosso número; NULL when it has no boleto yet.
CREATE PROCEDURE Financeiro_Boletos_ProximoNossoNumeroGet(IN ContaBancariaId CHAR(36))
BEGIN
    SELECT MAX(b.NossoNumero) FROM Financeiro_Boletos b WHERE b.ContaBancariaId = ContaBancariaId;
END //

-- How many other boletos of the account have the document number (an INT, as the caller reads it).
CREATE PROCEDURE Financeiro_Boletos_GetPorNumeroDocumento(IN NumeroDocumento VARCHAR(10), IN ContaId CHAR(36), IN BoletoId CHAR(36))
BEGIN
    DECLARE Quantidade INT;
    SELECT COUNT(*) INTO Quantidade FROM Financeiro_Boletos b
    WHERE b.ContaBancariaId = ContaId AND b.NumeroDocumento = NumeroDocumento AND b.Id <> BoletoId;
    SELECT Quantidade;
END //

CREATE PROCEDURE Financeiro_BoletosArquivos_Get(IN Id CHAR(36))
BEGIN
    SELECT a.* FROM Financeiro_BoletosArquivos a WHERE a.Id = Id;
END //

CREATE PROCEDURE Financeiro_BoletosArquivos_Add(IN Id CHAR(36), IN ContaCapitalId CHAR(36), IN DataHora DATETIME,
    IN NomeArquivo VARCHAR(50), IN Tipo CHAR(1), IN QtdeBoletosAfetados INT, IN Usuario VARCHAR(50), IN Arquivo LONGTEXT,
    IN MsgProcessamento TEXT)
BEGIN
    INSERT INTO Financeiro_BoletosArquivos (Id, ContaCapitalId, DataHora, NomeArquivo, Tipo, QtdeBoletosAfetados, Usuario,
        Arquivo, MsgProcessamento)
    VALUES (Id, ContaCapitalId, DataHora, NomeArquivo, Tipo, QtdeBoletosAfetados, Usuario, Arquivo, MsgProcessamento);
END //

CREATE PROCEDURE Financeiro_BoletosArquivos_Update(IN Id CHAR(36), IN ContaCapitalId CHAR(36), IN DataHora DATETIME,
    IN NomeArquivo VARCHAR(50), IN Tipo CHAR(1), IN QtdeBoletosAfetados INT, IN Usuario VARCHAR(50), IN Arquivo LONGTEXT,
    IN MsgProcessamento TEXT)
BEGIN
    UPDATE Financeiro_BoletosArquivos a
    SET a.ContaCapitalId = ContaCapitalId, a.DataHora = DataHora, a.NomeArquivo = NomeArquivo, a.Tipo = Tipo,
        a.QtdeBoletosAfetados = QtdeBoletosAfetados, a.Usuario = Usuario, a.Arquivo = Arquivo,
        a.MsgProcessamento = MsgProcessamento
    WHERE a.Id = Id;
END //

CREATE PROCEDURE Financeiro_BoletosArquivos_Delete(IN Id CHAR(36))
BEGIN
    DELETE a FROM Financeiro_BoletosArquivos a WHERE a.Id = Id;
END //

CREATE PROCEDURE Financeiro_BoletosOcorrencias_Get(IN Id CHAR(36))
BEGIN
    SELECT o.* FROM Financeiro_BoletosOcorrencias o WHERE o.Id = Id;
END //

CREATE PROCEDURE Financeiro_BoletosOcorrencias_Add(IN Id CHAR(36), IN BoletoId CHAR(36), IN DataHora DATETIME,
    IN OcorrenciaCodigo VARCHAR(50), IN OcorrenciaDescricao VARCHAR(255), IN ArquivoRetornoPasta VARCHAR(255),
    IN ArquivoRetornoNome VARCHAR(255), IN Tarifa DECIMAL(18,2), IN ArquivoRemessaNome VARCHAR(255), IN Usuario VARCHAR(50),
    IN Motivo VARCHAR(500), IN ArquivoId CHAR(36))
BEGIN
    INSERT INTO Financeiro_BoletosOcorrencias (Id, BoletoId, DataHora, OcorrenciaCodigo, OcorrenciaDescricao,
        ArquivoRetornoPasta, ArquivoRetornoNome, Tarifa, ArquivoRemessaNome, Usuario, Motivo, ArquivoId)
    VALUES (Id, BoletoId, DataHora, OcorrenciaCodigo, OcorrenciaDescricao, ArquivoRetornoPasta, ArquivoRetornoNome, Tarifa,
        ArquivoRemessaNome, Usuario, Motivo, ArquivoId);
END //

CREATE PROCEDURE Financeiro_BoletosOcorrencias_Update(IN Id CHAR(36), IN BoletoId CHAR(36), IN DataHora DATETIME,
    IN OcorrenciaCodigo VARCHAR(50), IN OcorrenciaDescricao VARCHAR(255), IN ArquivoRetornoPasta VARCHAR(255),
    IN ArquivoRetornoNome VARCHAR(255), IN Tarifa DECIMAL(18,2), IN ArquivoRemessaNome VARCHAR(255), IN Usuario VARCHAR(50),
    IN Motivo VARCHAR(500), IN ArquivoId CHAR(36))
BEGIN
    UPDATE Financeiro_BoletosOcorrencias o
    SET o.BoletoId = BoletoId, o.DataHora = DataHora, o.OcorrenciaCodigo = OcorrenciaCodigo,
        o.OcorrenciaDescricao = OcorrenciaDescricao, o.ArquivoRetornoPasta = ArquivoRetornoPasta,
        o.ArquivoRetornoNome = ArquivoRetornoNome, o.Tarifa = Tarifa, o.ArquivoRemessaNome = ArquivoRemessaNome,
        o.Usuario = Usuario, o.Motivo = Motivo, o.ArquivoId = ArquivoId
    WHERE o.Id = Id;
END //

CREATE PROCEDURE Financeiro_BoletosOcorrencias_Delete(IN Id CHAR(36))
BEGIN
    DELETE o FROM Financeiro_BoletosOcorrencias o WHERE o.Id = Id;
END //

CREATE PROCEDURE Financeiro_LancamentosBoletos_Get(IN Id CHAR(36))
BEGIN
    SELECT lb.Id, lb.LancamentoId, lb.BoletoId FROM Financeiro_LancamentosBoletos lb WHERE lb.Id = Id;
END //

CREATE PROCEDURE Financeiro_LancamentosBoletos_Add(IN Id CHAR(36), IN LancamentoId CHAR(36), IN BoletoId CHAR(36))
BEGIN
    INSERT INTO Financeiro_LancamentosBoletos (Id, LancamentoId, BoletoId) VALUES (Id, LancamentoId, BoletoId);
END //

CREATE PROCEDURE Financeiro_LancamentosBoletos_Update(IN Id CHAR(36), IN LancamentoId CHAR(36), IN BoletoId CHAR(36))
BEGIN
    UPDATE Financeiro_LancamentosBoletos lb SET lb.LancamentoId = LancamentoId, lb.BoletoId = BoletoId WHERE lb.Id = Id;
END //

CREATE PROCEDURE Financeiro_LancamentosBoletos_Delete(IN Id CHAR(36))
BEGIN
    DELETE lb FROM Financeiro_LancamentosBoletos lb WHERE lb.Id = Id;
END //

DELIMITER ;
