#!/usr/bin/env python3
"""Stand-in for the back-office relay and REST server used by EldaRa; not the real service.

python3 servidor.py [porta]  (default 44336, 127.0.0.1 only). Relay: GET /api/v1/getRedirecionar
and POST /api/v1/postRedirecionar with url='<target>' ('|' for '&'); the target's host is ignored,
its path routed from "api/" on. Answers come from dados.json and what was sent (memory only).
Tests: GET /registros = all records; POST /reiniciar = back to the seed (tokens kept).
"""
import copy, datetime, json, math, os, re, secrets, sys, threading
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

with open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "dados.json"), encoding="utf-8") as f:
    SEED = json.load(f)
PORTA = int(sys.argv[1]) if len(sys.argv) > 1 else 44336
BASE = "http://localhost:%d/" % PORTA
PRODUTOS = SEED["produtos"]
CCUSTOS = {c["codCCusto"] for c in SEED["centrosCusto"]}


def ean13(b12):
    s = sum(int(c) * (3 if i % 2 else 1) for i, c in enumerate(b12))
    return b12 + str((10 - s % 10) % 10)


_g = SEED["barrasGeradas"]
CATALOGO = [p["Barra"] for p in PRODUTOS] + [
    ean13(_g["prefixo"] + str(i).zfill(12 - len(_g["prefixo"]))) for i in range(1, _g["quantidade"] + 1)]

trava, ctx = threading.Lock(), threading.local()
tokens, estado = {}, {}  # tokens: token -> usuario


def reiniciar():
    with trava:
        estado.update(cotacoes=copy.deepcopy(SEED["cotacoes"]), grupos=copy.deepcopy(SEED["precosConcorrentes"]),
                      registros={k: [] for k in ("etiquetas", "scraps", "inventarios",
                                                 "recebimentos", "cotacoes", "precos")})


def registrar(tipo, *regs):
    agora = datetime.datetime.now().isoformat(timespec="seconds")
    with trava:
        estado["registros"][tipo].extend(dict(r, usuario=ctx.usuario, recebidoEm=agora) for r in regs)


def campo(d, nome, padrao=None):
    if isinstance(d, dict):
        for k, v in d.items():
            if k.lower() == nome.lower():
                return v
    return padrao


def numero(v):
    try:
        n = float(v.replace(",", ".") if isinstance(v, str) else v)
    except (ValueError, TypeError):
        return None
    return n if math.isfinite(n) and not isinstance(v, bool) else None


def inteiro(v):
    n = numero(v)
    return int(n) if n is not None and n == int(n) else None


def nao_neg(v):
    return (numero(v) if numero(v) is not None else -1) >= 0


def digitos(v):
    return re.sub(r"\D", "", str(v or ""))


def data_iso(v):
    for fmt in ("%Y-%m-%d", "%d/%m/%Y", "%d-%m-%Y"):
        try:
            return datetime.datetime.strptime(str(v or "").strip()[:10], fmt).strftime("%Y-%m-%d")
        except ValueError:
            pass


def prod(chave, v):
    return next((p for p in PRODUTOS if v is not None and p[chave] == v), None)


def itens(corpo, nome):
    v = campo(corpo, nome)
    return [x if isinstance(x, dict) else {} for x in v] if isinstance(v, list) else []


def invalido(erros):
    return 400, {"Message": "A requisição é inválida.", "ModelState": "; ".join(erros)}


def login(corpo):
    cod, loja = str(campo(corpo, "codigo", "")).strip(), inteiro(campo(corpo, "codLoja"))
    usu, senha = str(campo(corpo, "usuario", "")).strip().lower(), campo(corpo, "senha")
    for u in SEED["usuarios"]:
        if (u["codigo"], u["codLoja"], u["usuario"].lower(), u["senha"]) == (cod, loja, usu, senha):
            tok = secrets.token_hex(24)
            with trava:
                tokens[tok] = u["usuario"]
            return 200, {"token": tok, "expiracao": 180, "wsREST": BASE, "nomeLoja": u["nomeLoja"],
                         "fantasia": u["fantasia"], "usuarioLogado": u["usuario"]}
    return 401, {"Message": "Usuário ou senha inválidos."}


def barras(q):
    pn, ps = inteiro(q.get("pagenumber", 1)), inteiro(q.get("pagesize", 10000))
    if pn is None or ps is None or pn < 1 or ps < 1:
        return 400, {"Message": "pageNumber e pageSize devem ser inteiros positivos."}
    tp = max(1, math.ceil(len(CATALOGO) / ps))
    cab = {"totalCount": len(CATALOGO), "pageSize": ps, "currentPage": pn, "totalPages": tp,
           "previousPage": "Yes" if pn > 1 else "No", "nextPage": "Yes" if pn < tp else "No"}
    return 200, CATALOGO[(pn - 1) * ps: pn * ps], {"Paging-Headers": json.dumps(cab, separators=(",", ":"))}


def informacoes(q):
    p = prod("Barra", q.get("query", "").strip())
    if not p:
        return 404, {"Message": "Produto não encontrado."}
    return 200, dict(p, EstoqueTotal=p["EstoqueDeposito"] + p["EstoqueGondola"])


def etiqueta(corpo):
    cfv = inteiro(campo(corpo, "codFormaVenda"))
    p = prod("CodFormaVenda", cfv)
    if not p:
        return 400, {"Message": "Forma de venda %s não encontrada." % campo(corpo, "codFormaVenda")}
    r = {"codFormaVenda": cfv, "qtdProduto": inteiro(campo(corpo, "qtdProduto", 0)),
         "qtdGondola": inteiro(campo(corpo, "qtdGondola", 0))}
    registrar("etiquetas", dict(r, codProd=p["CodProd"], barra=p["Barra"], descricao=p["Descricao"]))
    return 200, dict(r, Message="Impressão de etiqueta registrada para %s." % p["Descricao"])


def validar(lista, vazio, faltas):
    """faltas(item) -> [(ok, text)]; gives the 400 reply, or None."""
    erros = ["Item %d: %s" % (i, t) for i, it in enumerate(lista, 1) for ok, t in faltas(it) if not ok]
    return invalido(erros or [vazio]) if erros or not lista else None


def scrap(corpo):
    lista = itens(corpo, "scrap")
    def faltas(s):
        m, qt, v = inteiro(campo(s, "codMotivo")), numero(campo(s, "qtd")), lambda k: campo(s, k)
        return [(prod("CodProd", inteiro(v("codProd"))), "produto %s não encontrado." % v("codProd")),
                (str(v("codCCusto")).strip() in CCUSTOS, "centro de custo %s não encontrado." % v("codCCusto")),
                (m in range(1, 8), "motivo %s inválido (1 a 7)." % v("codMotivo")),
                (qt is not None and qt > 0, "quantidade deve ser maior que zero.")]
    r = validar(lista, "Nenhum scrap informado.", faltas)
    if r:
        return r
    registrar("scraps", *lista)
    return 200, {"Message": "%d registro(s) de MIP gravado(s) com sucesso." % len(lista)}


def produto_inv(it):
    cod, barra = inteiro(campo(it, "codProd")), str(campo(it, "barra") or "").strip()
    p = prod("CodProd", cod) if cod else prod("Barra", barra)
    return p if p and barra in ("", p["Barra"]) else None


def inventario(corpo):
    lista = itens(corpo, "balancoInventario")
    r = validar(lista, "Nenhum item de inventário informado.", lambda it: [
        (produto_inv(it), "produto %s / barra %s não encontrado." % (campo(it, "codProd"), campo(it, "barra"))),
        (nao_neg(campo(it, "quantidade")), "quantidade inválida.")])
    if r:
        return r
    registrar("inventarios", *({"codProd": p["CodProd"], "barra": p["Barra"], "quantidade": campo(it, "quantidade")}
                               for it, p in ((it, produto_inv(it)) for it in lista)))
    return 200, {"Message": "Inventário de %d item(ns) gravado com sucesso." % len(lista)}


def nota(num):
    n = digitos(num).lstrip("0")
    return next((x for x in SEED["notas"] if n and x["numNota"].lstrip("0") == n), None)


def verificar_recebimento(q):
    nt, cnpj, dt = q.get("numnota", ""), q.get("cnpj", ""), q.get("dtentrada", "")
    x = nota(nt)
    existe = bool(x and x["cnpj"] == digitos(cnpj) and x["dtEntrada"] == data_iso(dt))
    return 200, {"Existe": existe, "numNota": nt, "cnpj": cnpj, "data": dt}


def recebimento(corpo):
    lista, arq = itens(corpo, "recebimentos"), campo(corpo, "nomeArquivo")
    r = validar(lista, "Nenhum recebimento informado.",
                lambda r: [(nota(campo(r, "numNota")), "nota %s não encontrada." % campo(r, "numNota"))])
    if r:
        return r
    for r in lista:
        ctx.linhas.append("  recebimento: arquivo %s, NF %s, CNPJ %s, pedido %s" % (
            arq, campo(r, "numNota"), campo(r, "cnpj"), campo(r, "pedido")))
        ctx.linhas += ["    barra %s qtdNota %s qtdEmb %s" % tuple(campo(d, k) for k in ("barra", "qtdNota", "qtdEmb"))
                       for d in itens(r, "detalhes")]
    registrar("recebimentos", *(dict(r, nomeArquivo=arq) for r in lista))
    return 200, {"Message": "Recebimento gravado com sucesso (%s)." % arq}


def cotacao_aberta(q):
    with trava:
        c = next((c for c in estado["cotacoes"] if not c.get("respondida")), None)
    if not c:
        return 200, {"Message": "Nenhuma cotação em aberto."}
    return 200, {k: v + "T00:00:00" if k == "dtCotacao" else v for k, v in c.items() if k != "respondida"}


def responder_cotacao(corpo):
    lista, qtds = itens(corpo, "cotacao"), ("qtd", "qtdEmb", "qtdTot")
    with trava:
        achar = {c["numeroCotacao"]: c for c in estado["cotacoes"]}
        r = validar(lista, "Nenhuma cotação informada.", lambda it: [
            (inteiro(campo(it, "numeroCotacao")) in achar, "cotação %s não encontrada." % campo(it, "numeroCotacao")),
            (all(nao_neg(campo(it, k, 0)) for k in qtds), "quantidades inválidas.")])
        if r:
            return r
        for it in lista:
            achar[inteiro(campo(it, "numeroCotacao"))].update(
                {k: numero(campo(it, k, 0)) for k in qtds}, situacao=campo(it, "situacao") or "WW", respondida=True)
    registrar("cotacoes", *lista)
    return 200, {"Message": "Cotação respondida: %s." % ", ".join(str(campo(it, "numeroCotacao")) for it in lista)}


def publicos(grupos):
    return [{k: v for k, v in copy.deepcopy(g).items() if k != "data"} for g in grupos]


def precos_da_data(data):
    d = data_iso(unquote(data))
    with trava:
        gs = publicos(g for g in estado["grupos"] if g["data"] == d)
    return 200, {"precosConcorrentes": gs} if gs else {"Message": "Nenhuma pesquisa de preços para a data."}


def editar_precos(corpo):
    lista, regs, tocados = [it for g in itens(corpo, "precosConcorrentes") for it in itens(g, "precoConcorrente")], [], []
    with trava:
        achar = {it["codConcorrentePrecosItem"]: (g, it) for g in estado["grupos"] for it in g["precoConcorrente"]}
        r = validar(lista, "Nenhum preço informado.", lambda it: [
            (inteiro(campo(it, "codConcorrentePrecosItem")) in achar,
             "item de pesquisa %s não encontrado." % campo(it, "codConcorrentePrecosItem")),
            (nao_neg(campo(it, "precoVenda")), "preço inválido.")])
        if r:
            return r
        for e in lista:
            g, it = achar[inteiro(campo(e, "codConcorrentePrecosItem"))]
            regs.append({k: it[k] for k in ("codConcorrentePrecosItem", "barra")})
            regs[-1].update(precoAnterior=it["precoVenda"], precoVenda=numero(campo(e, "precoVenda")))
            it["precoVenda"] = regs[-1]["precoVenda"]
            tocados += [g] if g not in tocados else []
        gs = publicos(tocados)
    registrar("precos", *regs)
    return 200, {"Message": "%d preço(s) de concorrente atualizado(s)." % len(lista), "precosConcorrentes": gs}


GET = {"produto/barras": barras, "produto/informacoes": informacoes, "coletor/cotacao": cotacao_aberta,
       "common/centrocusto": lambda q: (200, SEED["centrosCusto"]),
       "coletor/recebimentomercadorias": verificar_recebimento}
POST = {"produto/impressaoetiqueta": etiqueta, "coletor/scrap": scrap, "coletor/balancoinventario": inventario,
        "coletor/recebimentomercadorias": recebimento, "coletor/cotacao": responder_cotacao,
        "coletor/precoconcorrente": editar_precos}


def rotear(metodo, rota, q, corpo, auth):
    if rota.startswith("auth/") and metodo == "POST":
        return login(corpo)
    with trava:
        ctx.usuario = tokens.get(re.sub(r"^bearer\s+", "", (auth or "").strip(), flags=re.I))
    if not ctx.usuario:
        return 401, {"Message": "Autorização negada para esta solicitação."}
    if metodo == "GET" and rota in GET:
        return GET[rota](q)
    if metodo == "GET" and rota.startswith("coletor/precoconcorrente/"):
        return precos_da_data(rota.split("/", 2)[2])
    if metodo == "POST" and rota in POST:
        return POST[rota](corpo) if isinstance(corpo, dict) else invalido(["Corpo da requisição ausente ou inválido."])
    return 404, {"Message": "Nenhum recurso HTTP corresponde ao URI api/%s." % rota}


class Tratador(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"  # so "Expect: 100-continue" from HttpWebRequest is answered

    def log_message(self, *a):
        pass

    do_GET, do_POST = lambda self: self.tratar("GET"), lambda self: self.tratar("POST")

    def enviar(self, status, obj, extras=None):
        dados = json.dumps(obj, ensure_ascii=False, separators=(",", ":")).encode("utf-8")
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=utf-8")
        self.send_header("Content-Length", str(len(dados)))
        for k, v in (extras or {}).items():
            self.send_header(k, v)
        self.end_headers()
        self.wfile.write(dados)
        return status

    def tratar(self, metodo):
        texto = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8-sig", "replace")
        ctx.linhas = ["%s %s" % (metodo, self.path)] + (["  corpo: " + texto] if texto else [])
        try:
            st = self.despachar(metodo, urlsplit(self.path), texto)
        except Exception as e:
            st = self.enviar(500, {"Message": "Erro interno no stand-in: %s" % e})
        with trava:
            print("\n".join(ctx.linhas + ["  -> %d" % st]), flush=True)

    def despachar(self, metodo, partes, texto):
        caminho = partes.path.rstrip("/").lower()
        if caminho == "/registros" and metodo == "GET":
            with trava:
                return self.enviar(200, estado["registros"])
        if caminho == "/reiniciar" and metodo == "POST":
            reiniciar()
            return self.enviar(200, {"Message": "Estado reiniciado a partir de dados.json."})
        if caminho not in ("/api/v1/getredirecionar", "/api/v1/postredirecionar"):
            return self.enviar(404, {"Message": "Caminho desconhecido: %s" % partes.path})
        m = re.search(r"(?:^|&)url=(.*)$", partes.query, re.I | re.S)
        if not m:
            return self.enviar(400, {"Message": "Parâmetro url ausente."})
        alvo = urlsplit(unquote(m.group(1)).strip().strip("'\"").replace("|", "&"))
        i = alvo.path.lower().find("api/")
        rota = alvo.path[i + 4:].strip("/") if i >= 0 else alvo.path
        ctx.linhas.insert(1, "  alvo: %s api/%s%s" % (metodo, rota, "?" + alvo.query if alvo.query else ""))
        q = {k.lower(): v[0] for k, v in parse_qs(alvo.query, keep_blank_values=True).items()}
        try:
            corpo = json.loads(texto) if texto.strip() else None  # whatever the content-type
        except ValueError:
            return self.enviar(*invalido(["Corpo JSON inválido."]))
        return self.enviar(*rotear(metodo, rota.lower(), q, corpo, self.headers.get("Authorization")))


if __name__ == "__main__":
    reiniciar()
    srv = ThreadingHTTPServer(("127.0.0.1", PORTA), Tratador)
    print("Stand-in do back-office do EldaRa (relay + REST) em %s: %d produtos, %d códigos de barras"
          % (BASE, len(PRODUTOS), len(CATALOGO)), flush=True)
    try:
        srv.serve_forever()
    except KeyboardInterrupt:
        pass
