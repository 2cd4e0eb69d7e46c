/*
 * Stand-in for WinINet's InternetCheckConnection (wininet.dll), which the connector calls through
 * P/Invoke before every upload chunk. Mono loads this library (libwininet.so) in place of
 * wininet.dll. It really checks that the server answers: it connects to the URL's host and port
 * and sends "HEAD / HTTP/1.0"; only an HTTP status line back counts as connected.
 * Build: gcc -shared -fPIC -O2 -o libwininet.so wininet.c
 */
#include <errno.h>
#include <fcntl.h>
#include <netdb.h>
#include <poll.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <sys/socket.h>
#include <sys/types.h>
#include <unistd.h>

#define CHECK_TIMEOUT_MS 5000

/* Splits "scheme://host[:port]/..." into host and port; 0 on a URL it cannot read. */
static int split_url(const char *url, char *host, size_t host_size, char *port, size_t port_size)
{
    const char *start = strstr(url, "://");
    const char *end;
    const char *colon;
    int https = strncasecmp(url, "https", 5) == 0;
    size_t host_len;

    start = start ? start + 3 : url;
    end = start + strcspn(start, "/?#");
    colon = memchr(start, ':', (size_t)(end - start));
    host_len = (size_t)((colon ? colon : end) - start);
    if (host_len == 0 || host_len >= host_size)
        return 0;
    memcpy(host, start, host_len);
    host[host_len] = '\0';
    if (colon && (size_t)(end - colon - 1) > 0 && (size_t)(end - colon - 1) < port_size) {
        memcpy(port, colon + 1, (size_t)(end - colon - 1));
        port[end - colon - 1] = '\0';
    } else {
        snprintf(port, port_size, "%s", https ? "443" : "80");
    }
    return 1;
}

static int wait_for(int fd, short events)
{
    struct pollfd pfd;
    pfd.fd = fd;
    pfd.events = events;
    pfd.revents = 0;
    int ready;
    /* Mono's runtime signals its threads (EINTR): wait again. */
    while ((ready = poll(&pfd, 1, CHECK_TIMEOUT_MS)) < 0 && errno == EINTR)
        ;
    return ready == 1 && (pfd.revents & events);
}

/* Connects with a time limit; returns the socket or -1. */
static int connect_to(const char *host, const char *port)
{
    struct addrinfo hints, *list = NULL, *ai;
    int fd = -1;

    memset(&hints, 0, sizeof hints);
    hints.ai_family = AF_UNSPEC;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, port, &hints, &list) != 0)
        return -1;
    for (ai = list; ai != NULL; ai = ai->ai_next) {
        int err = 0;
        socklen_t len = sizeof err;
        fd = socket(ai->ai_family, ai->ai_socktype, ai->ai_protocol);
        if (fd < 0)
            continue;
        fcntl(fd, F_SETFL, fcntl(fd, F_GETFL, 0) | O_NONBLOCK);
        if (connect(fd, ai->ai_addr, ai->ai_addrlen) == 0
            || (errno == EINPROGRESS && wait_for(fd, POLLOUT)
                && getsockopt(fd, SOL_SOCKET, SO_ERROR, &err, &len) == 0 && err == 0)) {
            fcntl(fd, F_SETFL, fcntl(fd, F_GETFL, 0) & ~O_NONBLOCK);
            break;
        }
        close(fd);
        fd = -1;
    }
    freeaddrinfo(list);
    return fd;
}

/* BOOL InternetCheckConnection(LPCSTR lpszUrl, DWORD dwFlags, DWORD dwReserved) */
int InternetCheckConnection(const char *url, int flags, int reserved)
{
    char host[256], port[16], request[512], reply[16];
    int fd, answered = 0;
    ssize_t got = 0, n;

    (void)flags;
    (void)reserved;
    if (url == NULL || !split_url(url, host, sizeof host, port, sizeof port))
        return 0;
    fd = connect_to(host, port);
    if (fd < 0)
        return 0;
    snprintf(request, sizeof request, "HEAD / HTTP/1.0\r\nHost: %s:%s\r\nConnection: close\r\n\r\n", host, port);
    if (send(fd, request, strlen(request), MSG_NOSIGNAL) == (ssize_t)strlen(request)) {
        while (got < 5 && wait_for(fd, POLLIN) && (n = recv(fd, reply + got, 5 - (size_t)got, 0)) > 0)
            got += n;
        answered = got == 5 && memcmp(reply, "HTTP/", 5) == 0;
    }
    close(fd);
    return answered;
}
