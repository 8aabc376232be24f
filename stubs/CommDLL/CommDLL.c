/*
 * Stand-in for CommDLL.dll, the maker's native communication library, which can't be had here.
 * Built by src/OLTLauncher.csproj as libCommDLL.so beside OLTLauncher.exe; the dllmap lines in
 * OLTLauncher.exe.config map "Bin\CommDLL.dll" and "kernel32.dll" (GetModuleHandle, FreeLibrary)
 * to it under Mono.
 *
 * Packets both ways are [4-byte little-endian body length][message id][server id][body]. A reader
 * thread queues every packet received. When the connection drops, or a packet is sent with no
 * connection, a DisconnectedFrmLB (253) packet is queued so that the launcher's waits end.
 * A PatchFile (13) request names a local folder (64 bytes at offset 6) and a file (64 bytes at
 * offset 134): the Packet_Progress (249) answers, a 4-byte little-endian count at offset 6 and
 * that many bytes after it, are written to folder/file until the PatchFileNotify (251).
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <netdb.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

#define MSG_PATCH_FILE			13
#define MSG_PACKET_PROGRESS		249
#define MSG_PATCH_FILE_NOTIFY	251
#define MSG_DISCONNECTED_LB		253
#define MAX_BODY_LEN			(64u * 1024u * 1024u)

typedef struct PACKET
{
	struct PACKET* pNext;
	uint32_t uLen;					/* the whole packet, header included */
	unsigned char btData[];
} PACKET;

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static PACKET* g_pHead = NULL;
static PACKET* g_pTail = NULL;
static int g_iSocket = -1;
static int g_iGeneration = 0;		/* changes on each deliberate close */
static int g_bStopped = 0;
static int g_bThread = 0;
static pthread_t g_thread;
static FILE* g_pPatchFile = NULL;

static uint32_t ReadLE32(const unsigned char* bt)
{
	return (uint32_t)bt[0] | ((uint32_t)bt[1] << 8) | ((uint32_t)bt[2] << 16) | ((uint32_t)bt[3] << 24);
}

/* Both with g_lock held. */
static void QueuePacket(const unsigned char* btData, uint32_t uLen)
{
	PACKET* pPacket = malloc(sizeof(PACKET) + uLen);
	if(pPacket == NULL)
		return;
	pPacket->pNext = NULL;
	pPacket->uLen = uLen;
	memcpy(pPacket->btData, btData, uLen);
	if(g_pTail != NULL)
		g_pTail->pNext = pPacket;
	else
		g_pHead = pPacket;
	g_pTail = pPacket;
}

static void QueueDisconnected(void)
{
	unsigned char btPacket[6] = { 2, 0, 0, 0, MSG_DISCONNECTED_LB, '0' };
	if(g_pPatchFile != NULL)
	{
		fclose(g_pPatchFile);
		g_pPatchFile = NULL;
	}
	QueuePacket(btPacket, sizeof(btPacket));
}

static int ReadAll(int iSocket, void* pBuffer, size_t nLen)
{
	unsigned char* p = pBuffer;
	while(nLen > 0)
	{
		ssize_t n = recv(iSocket, p, nLen, 0);
		if(n <= 0)
			return 0;
		p += n;
		nLen -= (size_t)n;
	}
	return 1;
}

static int SendAll(int iSocket, const void* pBuffer, size_t nLen)
{
	const unsigned char* p = pBuffer;
	while(nLen > 0)
	{
		ssize_t n = send(iSocket, p, nLen, MSG_NOSIGNAL);
		if(n <= 0)
			return 0;
		p += n;
		nLen -= (size_t)n;
	}
	return 1;
}

static void* ReaderThread(void* pArg)
{
	int iSocket = (int)(intptr_t)pArg;
	int iGeneration;
	unsigned char btHead[4];

	pthread_mutex_lock(&g_lock);
	iGeneration = g_iGeneration;
	pthread_mutex_unlock(&g_lock);

	while(ReadAll(iSocket, btHead, 4))
	{
		uint32_t uBodyLen = ReadLE32(btHead);
		unsigned char* btPacket;
		if(uBodyLen < 2 || uBodyLen > MAX_BODY_LEN)
			break;
		btPacket = malloc(4 + uBodyLen);
		if(btPacket == NULL)
			break;
		memcpy(btPacket, btHead, 4);
		if(!ReadAll(iSocket, btPacket + 4, uBodyLen))
		{
			free(btPacket);
			break;
		}
		pthread_mutex_lock(&g_lock);
		if(btPacket[4] == MSG_PACKET_PROGRESS && uBodyLen >= 6 && g_pPatchFile != NULL)
		{
			uint32_t uCount = ReadLE32(btPacket + 6);
			if(uCount > uBodyLen - 6)
				uCount = uBodyLen - 6;
			fwrite(btPacket + 10, 1, uCount, g_pPatchFile);
		}
		else if(btPacket[4] == MSG_PATCH_FILE_NOTIFY && g_pPatchFile != NULL)
		{
			fclose(g_pPatchFile);
			g_pPatchFile = NULL;
		}
		QueuePacket(btPacket, 4 + uBodyLen);
		pthread_mutex_unlock(&g_lock);
		free(btPacket);
	}

	pthread_mutex_lock(&g_lock);
	if(iGeneration == g_iGeneration)
	{
		g_iSocket = -1;
		close(iSocket);
		QueueDisconnected();
	}
	pthread_mutex_unlock(&g_lock);
	return NULL;
}

/* Closes the connection on purpose: no DisconnectedFrmLB is queued for it. */
static void CloseConnection(void)
{
	int iSocket;
	int bThread;

	pthread_mutex_lock(&g_lock);
	iSocket = g_iSocket;
	bThread = g_bThread;
	g_iSocket = -1;
	g_bThread = 0;
	g_iGeneration++;
	if(g_pPatchFile != NULL)
	{
		fclose(g_pPatchFile);
		g_pPatchFile = NULL;
	}
	pthread_mutex_unlock(&g_lock);

	if(iSocket >= 0)
		shutdown(iSocket, SHUT_RDWR);
	if(bThread)
		pthread_join(g_thread, NULL);
	if(iSocket >= 0)
		close(iSocket);
}

static int ConnectTcp(const char* szAddress, int iPort)
{
	struct addrinfo hints, *pResult, *p;
	char szPort[16];
	int iSocket = -1;

	memset(&hints, 0, sizeof(hints));
	hints.ai_family = AF_UNSPEC;
	hints.ai_socktype = SOCK_STREAM;
	snprintf(szPort, sizeof(szPort), "%d", iPort);
	if(szAddress == NULL || getaddrinfo(szAddress, szPort, &hints, &pResult) != 0)
		return -1;
	for(p = pResult; p != NULL; p = p->ai_next)
	{
		iSocket = socket(p->ai_family, p->ai_socktype, p->ai_protocol);
		if(iSocket < 0)
			continue;
		if(connect(iSocket, p->ai_addr, p->ai_addrlen) == 0)
			break;
		close(iSocket);
		iSocket = -1;
	}
	freeaddrinfo(pResult);
	return iSocket;
}

/* Asks an HTTP proxy for a tunnel with CONNECT; true when it answers 200. */
static int ProxyConnect(int iSocket, const char* szAddress, int iPort)
{
	char szRequest[512];
	char szReply[1024];
	size_t nLen = 0;

	snprintf(szRequest, sizeof(szRequest), "CONNECT %s:%d HTTP/1.1\r\nHost: %s:%d\r\n\r\n",
		szAddress, iPort, szAddress, iPort);
	if(!SendAll(iSocket, szRequest, strlen(szRequest)))
		return 0;
	while(nLen < sizeof(szReply) - 1)
	{
		if(!ReadAll(iSocket, szReply + nLen, 1))
			return 0;
		nLen++;
		szReply[nLen] = '\0';
		if(nLen >= 4 && strcmp(szReply + nLen - 4, "\r\n\r\n") == 0)
			return strncmp(szReply, "HTTP/1.", 7) == 0 && strncmp(szReply + 8, " 200", 4) == 0;
	}
	return 0;
}

int ConnectToServer(const char* szAddress, int iPort, const char* szProxyAddress, int iProxyPort)
{
	int bProxy = szProxyAddress != NULL && szProxyAddress[0] != '\0';
	int iSocket;

	pthread_mutex_lock(&g_lock);
	if(g_bStopped)
	{
		pthread_mutex_unlock(&g_lock);
		return 0;
	}
	pthread_mutex_unlock(&g_lock);

	CloseConnection();
	iSocket = bProxy ? ConnectTcp(szProxyAddress, iProxyPort) : ConnectTcp(szAddress, iPort);
	if(iSocket < 0)
		return 0;
	if(bProxy && !ProxyConnect(iSocket, szAddress, iPort))
	{
		close(iSocket);
		return 0;
	}

	pthread_mutex_lock(&g_lock);
	g_iSocket = iSocket;
	if(pthread_create(&g_thread, NULL, ReaderThread, (void*)(intptr_t)iSocket) == 0)
		g_bThread = 1;
	pthread_mutex_unlock(&g_lock);
	return 1;
}

int SendPacketToServer(const unsigned char* btPacket, unsigned int uLen)
{
	int iSocket;

	pthread_mutex_lock(&g_lock);
	iSocket = g_iSocket;
	if(iSocket < 0)
	{
		QueueDisconnected();
		pthread_mutex_unlock(&g_lock);
		return 0;
	}
	if(uLen >= 198 && btPacket[4] == MSG_PATCH_FILE)
	{
		char szPath[160];
		snprintf(szPath, sizeof(szPath), "%.64s/%.64s", (const char*)btPacket + 6, (const char*)btPacket + 134);
		if(g_pPatchFile != NULL)
			fclose(g_pPatchFile);
		g_pPatchFile = fopen(szPath, "wb");
	}
	pthread_mutex_unlock(&g_lock);

	if(SendAll(iSocket, btPacket, uLen))
		return 1;
	pthread_mutex_lock(&g_lock);
	QueueDisconnected();
	pthread_mutex_unlock(&g_lock);
	return 0;
}

int GetPacketLenFromServer(int32_t* pPacketLen)
{
	int bRet = 0;
	pthread_mutex_lock(&g_lock);
	if(g_pHead != NULL)
	{
		*pPacketLen = (int32_t)(g_pHead->uLen - 4);
		bRet = 1;
	}
	pthread_mutex_unlock(&g_lock);
	return bRet;
}

int GetPacketDataFromServer(unsigned char* btBuffer)
{
	PACKET* pPacket;
	pthread_mutex_lock(&g_lock);
	pPacket = g_pHead;
	if(pPacket != NULL)
	{
		g_pHead = pPacket->pNext;
		if(g_pHead == NULL)
			g_pTail = NULL;
	}
	pthread_mutex_unlock(&g_lock);
	if(pPacket == NULL)
		return 0;
	memcpy(btBuffer, pPacket->btData, pPacket->uLen);
	free(pPacket);
	return 1;
}

void StartServices(void)
{
	pthread_mutex_lock(&g_lock);
	g_bStopped = 0;
	pthread_mutex_unlock(&g_lock);
}

void StopServices(void)
{
	PACKET* pPacket;

	pthread_mutex_lock(&g_lock);
	g_bStopped = 1;
	pthread_mutex_unlock(&g_lock);
	CloseConnection();

	pthread_mutex_lock(&g_lock);
	while((pPacket = g_pHead) != NULL)
	{
		g_pHead = pPacket->pNext;
		free(pPacket);
	}
	g_pTail = NULL;
	pthread_mutex_unlock(&g_lock);
}

/* kernel32.dll's two calls, over dlopen and dlclose: the handle is this library's own. */
void* GetModuleHandle(const char* szModuleName)
{
	Dl_info info;
	(void)szModuleName;
	if(dladdr((void*)GetModuleHandle, &info) == 0 || info.dli_fname == NULL)
		return NULL;
	return dlopen(info.dli_fname, RTLD_LAZY | RTLD_NOLOAD);
}

int FreeLibrary(void* hModule)
{
	return hModule != NULL && dlclose(hModule) == 0;
}
